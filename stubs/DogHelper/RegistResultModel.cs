// Stands in for D9.DogHelper.RegistResultModel: the registration data that the licence file and the
// dongle service's validation answer carry. Only data; nothing here grants a licence.
namespace D9.DogHelper
{
    /// <summary>
    /// 注册结果数据
    /// </summary>
    public class RegistResultModel
    {
        /// <summary>
        /// 结果标志
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// 错误或提示信息
        /// </summary>
        public string ErrMsg { get; set; }

        public string PKID { get; set; }

        public string VerifyCode { get; set; }

        public string RegistCode { get; set; }

        public string MachineCode { get; set; }

        /// <summary>
        /// 授权用户数
        /// </summary>
        public int UserCount { get; set; }

        public string SignID { get; set; }

        /// <summary>
        /// 在线验证的间隔（小时）
        /// </summary>
        public int IntervalTime { get; set; }
    }
}
