using System;
using D9.Interface.Model;

namespace D9.Model
{
    /// <summary>
    /// 账户 数据模型。
    /// </summary>
    [Serializable]
    public class D9AccountModel : IModel
    {
        /// <summary>
        /// 账套ID
        /// </summary>
        public int AId { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 账户数据库名
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// Dog编号
        /// </summary>
        public string DogNumber { get; set; }

        /// <summary>
        /// 注册号
        /// </summary>
        public string RegistionCode { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string ExpiringDate { get; set; }

        /// <summary>
        /// 试用到期日期(加密)
        /// </summary>
        public string EnExpiringDate { get; set; }

        /// <summary>
        /// 试用天数
        /// </summary>
        public string RyDays { get; set; }

        /// <summary>
        /// 试用到期日期
        /// </summary>
        public string RyDate { get; set; }
        /// <summary>
        /// 试用到期日期(加密)
        /// </summary>
        public string EnRyDate { get; set; }

        /// <summary>
        /// 单机运行标志 0网络，1单机
        /// </summary>

        public string OffLineFlag { get; set; }
        /// <summary>
        /// 单机运行标志 0网络，1单机
        /// </summary>
        public string EnOffLineFlag { get; set; }

        /// <summary>
        /// 是否删除 1.是被删除的 2.未删除
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// 账号用户数
        /// </summary>
        public string UserNumber { set; get; }
        /// <summary>
        /// 账号用户数
        /// </summary>
        public string EnUserNumber { set; get; }
        /// <summary>
        /// 账号版本号
        /// </summary>
        public string VersionNo { set; get; }

        /// <summary>
        /// 注册时间
        /// </summary>
        public DateTime RegDate { set; get; }

        /// <summary>
        /// 上次登录时间
        /// </summary>
        public string lastLoginTime { set; get; }

        /// <summary>
        ///  上次登录用户名
        /// </summary>
        public string lastLoginUser { set; get; }

        /// <summary>
        /// Stored as an int, whereas LoginUser.ShowVerificationCode is a bool, so copying between
        /// the two needs an explicit conversion.
        /// </summary>
        public int showVerificationCode { set; get; }

        /// <summary>
        /// 注册人姓名
        /// </summary>
        public string RegisterName { set; get; }

        /// <summary>
        /// 最后到期日期(加密)
        /// </summary>
        public string EnFinDate { set; get; }
        /// <summary>
        /// 相距天数
        /// </summary>
        public string diffdate { set; get; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { set; get; }
        /// <summary>
        /// DealerID, DealerCode and DealerName share names and types with DealerRegister, so a
        /// dealer record can be copied field by field.
        /// </summary>
        public int DealerID { get; set; }
        public string DealerName { get; set; }

        public string DealerCode { get; set; }
        /// <summary>
        /// A separate property from DealerPhoneNum below.
        /// </summary>
        public string PhoneNum { get; set; }
        /// <summary>
        /// sortfile and sortstyle are free strings; nothing in this model restricts their values.
        /// </summary>
        public string sortfile { get; set; }
        public string sortstyle { get; set; }
        /// <summary>
        /// 账户管理员密码
        /// </summary>
        public string pwd { get; set; }
        /// <summary>
        /// 云服务到期日期
        /// </summary>
        public string CloudExpiringDate { get; set; }
        /// <summary>
        /// 云服务加密锁号：非空时云到期日取自该加密锁的服务到期日
        /// </summary>
        public string CloudDogNumber { get; set; }

        /// <summary>
        /// Kept as a string like ExpiringDate and CloudExpiringDate, while RegDate is a DateTime;
        /// format and parsing are left to the caller.
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        /// The dealer contact fields are plain strings with no format checking in this model.
        /// </summary>
        public string DealerQQ { get; set; }

        public string CounselorName { get; set; }

        public string DealerPhoneNum { get; set; }

        public string DealerServiceTime { get; set; }

        public string DealerWebsite { get; set; }
        /// <summary>
        /// An unset SaleManID reads as 0, the int default.
        /// </summary>
        public int SaleManID { get; set; }

        /// <summary>
        /// 账套所在服务器ID（ServerInfo.ID）
        /// </summary>
        public int ServerID { get; set; }

        /// <summary>
        /// 软件到期提前提醒天数
        /// </summary>
        public int ExWarnDate { get; set; }

        /// <summary>
        /// 云服务到期提前提醒天数
        /// </summary>
        public int CloudExWarnDate { get; set; }

        /// <summary>
        /// 云服务费到期日期
        /// </summary>
        public string CloudFeeDate { get; set; }

    }
}
