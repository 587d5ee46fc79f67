using System;
using D9.Interface.Model;

namespace D9.Model.D9Master
{
    /// <summary>
    /// 已付款客户实体类
    /// </summary>
    public class CustomerModel : IModel
    {
        /// <summary>
        /// 应用程序ID
        /// </summary>
        public string  APPID
        {
            // Every member is a plain auto-property with no validation. Strings start null and
            // ints start at 0.
            get;
            set;
        }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CustomerID
        {
            get;
            set;
        }
        /// <summary>
        /// 系统用户ID
        /// </summary>
        public int UsersID
        {
            get;
            set;
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName
        {
            get;
            set;
        }
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacts
        {
            get;
            set;
        }
        /// <summary>
        /// 电话
        /// </summary>
        public string TEL
        {
            get;
            set;
        }
        /// <summary>
        /// 代帐号
        /// </summary>
        public string ZTNum
        {
            get;
            set;
        }
        /// <summary>
        /// 代帐公司
        /// </summary>
        public string ZTName
        {
            get;
            set;
        }
        /// <summary>
        /// 用户个数
        /// </summary>
        public int UserNum
        {
            get;
            set;
        }
        /// <summary>
        /// 注册日期
        /// </summary>
        public DateTime CreatDate
        {
            // An unset DateTime stays at DateTime.MinValue, not at the current date.
            get;
            set;
        }
        /// <summary>
        /// 到期日
        /// </summary>
        public DateTime ExpiringDate
        {
            // Like the registration date, an unset expiry is DateTime.MinValue, which sorts before
            // every real date.
            get;
            set;
        }
        /// <summary>
        /// 地区
        /// </summary>
        public string Area
        {
            get;
            set;
        }
        /// <summary>
        /// 经营行业
        /// </summary>
        public string Industry
        {
            get;
            set;
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }
        /// <summary> 
        /// 标识删除
        /// </summary>
        public int  IsDelete
        {
            // Delete marker stored as an int; 0 is the default for a new instance.
            get;
            set;
        }

        /// <summary>
        /// 客户KEY
        /// </summary>
        public string Customerkey
        {
            get;
            set;
        }

        /// <summary>
        /// 客户数据库连接字符串
        /// </summary>
        public string DBConStr
        {
            // Holds a per-customer database connection string, so each tenant record points at its
            // own database.
            get;
            set;
        }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public int DBType
        {
            // Database type is a bare int with no enum. The meaning of each value lives outside
            // this class.
            get;
            set;
        }
        /// <summary>
        /// 站点KEY
        /// </summary>
        public string ServerKey
        {
            get;
            set;
        }
        /// <summary>
        /// 授权系统KEY
        /// </summary>
        public string LinsenceKey
        {
            get;
            set;
        }
        /// <summary>
        /// 授权系统的公钥
        /// </summary>
        public string PublicKey
        {
            get;
            set;
        }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DbName
        {
            get;
            set;
        }

    }
}
