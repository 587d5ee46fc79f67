using System;
using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class RegistInfoModel 
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiringDate { get; set; }

        /// <summary>
        /// 账户数
        /// </summary>
        public string UserNum { get; set; }

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 账套名称
        /// </summary>
        public string ZTName { get; set; }
    }
}
