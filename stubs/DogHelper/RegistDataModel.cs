// Stands in for D9.DogHelper.RequestEntity.RegistDataModel: the request that the licence service's
// Validation and Get operations take (the server's hardware, the licence card and the account).
// Only data; nothing here grants a licence.
namespace D9.DogHelper.RequestEntity
{
    /// <summary>
    /// 上传到授权服务的注册数据
    /// </summary>
    public class RegistDataModel
    {
        public int ApiID { get; set; }

        public int ApiVer { get; set; }

        public string CPU { get; set; }

        public string MBoardSerial { get; set; }

        public string MotherBoard { get; set; }

        public string Memory { get; set; }

        public string ServerName { get; set; }

        public string ServerIP { get; set; }

        public string MAC { get; set; }

        public string Version { get; set; }

        public string PKID { get; set; }

        public string VerifyCode { get; set; }

        public string RegistCode { get; set; }

        public string MachineCode { get; set; }

        public int UserCount { get; set; }

        public string SignID { get; set; }

        public string AccountCode { get; set; }

        public string AccountName { get; set; }

        public string AccountSecret { get; set; }

        public string DBName { get; set; }

        /// <summary>
        /// 账套的用户数
        /// </summary>
        public int AccountUser { get; set; }
    }
}
