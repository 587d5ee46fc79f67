// Stands in for the licence service's operator check messages of the dongle helper library
// (D9.DogHelper.RequestEntity.OperatorCheck_Request, D9.DogHelper.ResultEntity.OperatorCheck_Result).
// Only data; nothing here grants a licence.
namespace D9.DogHelper.RequestEntity
{
    /// <summary>
    /// 账套授权用户数的查询
    /// </summary>
    public class OperatorCheck_Request
    {
        public int ApiID { get; set; }

        public int ApiVer { get; set; }

        public string PKID { get; set; }

        public string VerifyCode { get; set; }

        public string RegistCode { get; set; }

        public string AccountName { get; set; }
    }
}

namespace D9.DogHelper.ResultEntity
{
    /// <summary>
    /// 账套授权用户数的查询结果（Flag 为 1 时 MaxUser 有效）
    /// </summary>
    public class OperatorCheck_Result
    {
        public int Flag { get; set; }

        public int MaxUser { get; set; }
    }

    /// <summary>
    /// 授权卡的数据
    /// </summary>
    public class AuthorInfo
    {
    }
}
