// Stands in for D9.DogHelper.DogAccount: the account (company database) that the licence check is
// made for. Only data; nothing here grants a licence.
namespace D9.DogHelper
{
    /// <summary>
    /// 验证的账套
    /// </summary>
    public class DogAccount
    {
        public string AccountCode { get; set; }

        public string AccountName { get; set; }

        public string AccountSecret { get; set; }

        public string DBName { get; set; }

        /// <summary>
        /// 账套的用户数
        /// </summary>
        public int UserCount { get; set; }
    }
}
