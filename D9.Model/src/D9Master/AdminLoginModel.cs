using System;

namespace D9.Model.D9Master
{
    /// <summary>
    /// 登录用户实体类
    /// </summary>
    [Serializable]
    public class AdminLoginModel
    {
         /// <summary>
        /// 用户ID
        /// </summary>
        public int ID { get; set; }
         /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
         /// <summary>
        /// 用户编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }
         /// <summary>
        /// 口令
        /// </summary>
        public string PassWord { get; set; }
         /// <summary>
        /// 版本等级
        /// </summary>
        public int LoginCount { get; set; }
         /// <summary>
        /// 验证码
        /// </summary>
        public string VerificationCode { get; set; }

        /// <summary>
        /// 站点KEY
        /// </summary>
        public string ServerKey { get; set; }
        /// <summary>
        /// 应用程序标识
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 外部程序标识
        /// </summary>
        public bool isRegistry { get; set; }

        /// <summary>
        /// 商家无线客户端经销商ID
        /// </summary>
        public int DealerID { get; set; }
        /// <summary>
        /// 商家无线客户端经销商编码
        /// </summary>
        public string DealerCode { get; set; }
        /// <summary>
        /// 商家无线客户端经销商名称
        /// </summary>
        public string DealerName { get; set; }

        /// <summary>
        /// 管理员所属服务器ID（ServerInfo.ID），非master管理员的账套记在该服务器；管理员登录查询不取该列，为0
        /// </summary>
        public int ServerID { get; set; }

        /// <summary>
        /// 是否显示验证码
        /// </summary>
        public bool ShowVerificationCode { get; set; }

        /// <summary>
        /// 管理员可管理的云服务年限；大于1年时可修改账套的云服务到期提醒。管理员登录查询不取该列，为0
        /// </summary>
        public int YearsLimit { get; set; }
    }
}
