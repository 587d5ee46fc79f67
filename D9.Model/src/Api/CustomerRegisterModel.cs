using System;
using D9.Interface.Model;

namespace D9.Model.Api
{
    /// <summary>
    /// 客户登记
    /// </summary>
    [Serializable]
    public class CustomerRegisterModel : IModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 公司名字
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacts { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string TEL { get; set; }
        /// <summary>
        /// 地区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatDate { get; set; }
        /// <summary>
        /// 到期时间
        /// </summary>
        public string ExpiringDate { get; set; }
        /// <summary>
        /// 所属行业
        /// </summary>
        public string Industry { get; set; }
        /// <summary>
        /// 服务器ID
        /// </summary>
        public string ServerID { get; set; }
        /// <summary>
        /// 账套名称
        /// </summary>
        public string ZTName { get; set; }
        /// <summary>
        /// 帐套编码
        /// </summary>
        public string ZTNum { get; set; }
        /// <summary>
        /// 客户数量
        /// </summary>
        public string UserNum { get; set; }
        /// <summary>
        /// 账号ID
        /// </summary>
        public string usersID { get; set; }
        /// <summary>
        /// 系统提供的用户ID
        /// </summary>
        public string CustomerKey { get; set; }
        /// <summary>
        /// 帐套UUID
        /// </summary>
        public string Authorkey { get; set; }
        /// <summary>
        /// 是否试运行
        /// </summary>
        public int IsTryOut { get; set; }
        /// <summary>
        /// APPkey
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DBName { get; set; }
        /// <summary>
        /// API版本
        /// </summary>
        public string APIVersion { get; set; }
        /// <summary>
        /// 链接ID
        /// </summary>
        public string LinkPathID { get; set; }
        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        public string DBConStr { get; set; }
        /// <summary>
        /// 账套是否冻结
        /// </summary>
        public bool Frozen { get; set; }
        /// <summary>
        /// 账套是否只读
        /// </summary>
        public bool ReadOnly { get; set; }
        /// <summary>
        /// 注册码
        /// </summary>
        public string RegistrationCode { get; set; }
        /// <summary>
        /// servkey正式授权码
        /// </summary>
        public string ServerKey { get; set; }
        /// <summary>
        /// 正式授权码
        /// </summary>
        public string linsencekey { get; set; }
        /// <summary>
        /// 登录验证公钥
        /// </summary>
        public string publickey { get; set; }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public string DbType { get; set; }
        /// <summary>
        /// 主板ID
        /// </summary>
        public string Pcid { get; set; }
        /// <summary>
        /// 账套编码
        /// </summary>
        public string ZTCode { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }

    }
}
