using System;
using D9.Interface.Model;

namespace D9.Model
{
    /// <summary>
    /// An unset ExpirTime holds DateTime.MinValue, which is earlier than any real time, so a
    /// comparison against now treats it as already past.
    /// </summary>
    [Serializable]
    public class D9AccountActiveModel 
    {
        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpirTime { get; set; }

        /// <summary>
        /// 账户数据库链接
        /// </summary>
        public string AccountConnectionString { get; set; }

        /// <summary>
        /// 账户数据库名
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 数据库guid
        /// </summary>
        public string Guid { get; set; }

    }
}
