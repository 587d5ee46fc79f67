using System;
using System.Collections;
using System.Collections.Generic;

using D9.Interface.Model;
using Galbenia.Web.Script;
namespace D9.Model.Vip
{
    /// <summary>
    /// 崭新的会员卡类
    /// </summary>
    public class VipCard :  IModel
    {
        /// <summary>
        /// 表示计分类别,充值卡或会员卡
        /// </summary>
        public VipCardType VipType { get; set; }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 卡类型ID
        /// </summary>
        public int VipCardTypeID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string VipCardNO { get; set; }

        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string VipName { get; set; }

        /// <summary>
        /// 持卡人
        /// </summary>
        public string CardHolder { get; set; }

        /// <summary>
        /// 身份证号码
        /// </summary>
        public string IDNO { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 持卡人生日
        /// </summary>
        public DateTime Birthday { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 截至时间
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 客户类别
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 会员卡状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 积分参考 期初
        /// </summary>
        public decimal BeginMoney { get; set; }

        /// <summary>
        /// 积分参考 剩余积分
        /// </summary>
        public decimal BeginCent { get; set; }

        /// <summary>
        /// 表示积分参考 累计消费金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 积分参考 累计积分
        /// </summary>
        public decimal TotalCent { get; set; }

        /// <summary>
        ///   积分参考余额
        /// </summary>
        public decimal CentBalance { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 存储期初余额
        /// </summary>
        public decimal BeginStoreMoney { get; set; }

        /// <summary>
        /// 存储累计金额
        /// </summary>
        public decimal TotalStoreMoney { get; set; }

        /// <summary>
        /// 消费累计金额
        /// </summary>
        public decimal TotalExpenseMoney { get; set; }

        /// <summary>
        /// 返回存储账户余额
        /// </summary>
        public decimal MoneyBalance { get; set; }

        /// <summary>
        /// 是否在保存时弹出活动指示
        /// </summary>
        public bool IsConfirmSave { get; set; }
    }

    /// <summary>
    /// Running score for one bill. Cent is an int, while VipCard keeps point balances such as
    /// CentBalance as decimal, so moving points between them needs an explicit conversion.
    /// </summary>
    public class BillScore
    {
        /// <summary>
        /// 累计积分
        /// </summary>
        public int Cent = 0;

        /// <summary>
        /// Created empty with each BillScore, so callers can add details straight away; it is null
        /// only if replaced with null.
        /// </summary>
        public List<VipCardScoreDetail> listScoreDetail = new List<VipCardScoreDetail>();
    }
    /// <summary>
    /// One line in BillScore.listScoreDetail. Cent holds whole points as an int, while Total is a
    /// decimal and can carry a fractional quantity.
    /// </summary>
    public class VipCardScoreDetail
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID { get; set; }

        /// <summary>
        /// 记录类型
        /// </summary>
        public ScoreRecordType RecordType { get; set; }

        /// <summary>
        /// 累计积分
        /// </summary>
        public int Cent { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 积分备注
        /// </summary>
        public string ScoreRemark { get; set; }

    }

    /// <summary>
    /// Scoring and deduction settings for one card type. Amounts and multipliers are decimal, while
    /// the point counts GiveCent, BillCent and OtherCent are int. Settings come in pairs: BillTotal
    /// with BillCent, OtherTotal with OtherCent, DeductionCent with DeductionTotal, and each of
    /// IsPerWeek, IsBirthDay and IsSpecified with its multiplier. Unset DateTime members such as
    /// SpecifiedStartDate hold DateTime.MinValue, and GoodsList is null until assigned. IsAllPay is
    /// an int flag; its summary gives 1 as payment at least equal to the amount due.
    /// </summary>
    public class VipCardType : IModel
    {
        /// <summary>
        /// 卡类型ID
        /// </summary>
        public int VipCardTypeID {get;set;}

        /// <summary>
        /// 卡类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 是否自动升级
        /// </summary>
        public bool AutoLevelUp { get; set; }

        /// <summary>
        /// 积分上下限
        /// </summary>
        public decimal LevelUpCent { get; set; }

        /// <summary>
        /// 金额上下限
        /// </summary>
        public decimal LevelUpMoney { get; set; }

        /// <summary>
        /// 级别升级类型
        /// </summary>
        public LevelUpTypes LevelUpType { get; set; }

        /// <summary>
        /// 积分升级类型
        /// </summary>
        public CentUpTypes CentUpType { get; set; }

        /// <summary>
        /// 是否启用积分
        /// </summary>
        public bool IsScore { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public int GiveCent { get; set; }

        /// <summary>
        /// 周送类型
        /// </summary>
        public bool IsPerWeek { get; set; }

        /// <summary>
        /// 送的星期
        /// </summary>
        public string WeekDay { get; set; }

        /// <summary>
        /// 按周类型倍数
        /// </summary>
        public decimal PerWeekMul { get; set; }

        /// <summary>
        /// 生日倍数
        /// </summary>
        public bool IsBirthDay { get; set; }

        /// <summary>
        /// 生日倍数||会员礼倍数
        /// </summary>
        public decimal BirthDayMul { get; set; }

        /// <summary>
        /// 是否大品牌付送
        /// </summary>
        public bool IsSpecified { get; set; }

        /// <summary>
        /// 大品牌付送倍数
        /// </summary>
        public decimal SpecifiedMul { get; set; }

        /// <summary>
        /// 大品牌付送开始时间
        /// </summary>
        public DateTime SpecifiedStartDate { get; set; }

        /// <summary>
        /// 大品牌付送截止时间
        /// </summary>
        public DateTime SpecifiedEndDate { get; set; }

        /// <summary>
        /// 积分按单据金额类型
        /// </summary>
        public ScoreTypes ScoreType { get; set; }

        /// <summary>
        /// 按单据实收进行计分中的金额
        /// </summary>
        public decimal BillTotal { get; set; }

        /// <summary>
        /// 按单据实收进行计分中的积分
        /// </summary>
        public int BillCent { get; set; }

        /// <summary>
        /// 按商品计分的类型
        /// </summary>
        public GoodsScoreTypes GoodsScoreType { get; set; }

        /// <summary>
        /// 是否本店待客
        /// </summary>
        public bool IsOtherGoods { get; set; }

        /// <summary>
        /// 消费满的金额
        /// </summary>
        public decimal OtherTotal { get; set; }

        /// <summary>
        /// 消费满的积分
        /// </summary>
        public int OtherCent { get; set; }

        /// <summary>
        /// 按商品计算积分的列表
        /// </summary>
        public IList GoodsList { get; set; }

        /// <summary>
        /// 是否启用积分抵扣
        /// </summary>
        public bool IsDeduction { get; set; }

        /// <summary>
        /// 积分抵扣数额或百分比
        /// </summary>
        public decimal DeductionCent { get; set; }

        /// <summary>
        /// 积分抵扣金额
        /// </summary>
        public decimal DeductionTotal { get; set; }

        /// <summary>
        /// 启用积分抵扣上限
        /// </summary>
        public DeductionTypes ULimitType { get; set; }

        /// <summary>
        /// 积分抵扣总上限
        /// </summary>
        public decimal TotolULimit { get; set; }

        /// <summary>
        /// 积分抵扣按百分比上限
        /// </summary>
        public decimal PercentULimit { get; set; }

        /// <summary>
        /// 客户类别 (原卡种客户类别)
        /// </summary>
        public int BtypeID { get; set; }

        /// <summary>
        /// 全额付款 (1-收款金额大于等于应收金额)
        /// </summary>
        public int IsAllPay { get; set; }

        /// <summary>
        /// 日常费用科目
        /// </summary>
        public int FinanceID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 会员卡范畴自定义异常
    /// </summary>
    public class VipCustomException : Exception
    {
        /// <summary>
        /// 异常代码
        /// </summary>
        public VipNumberException Code { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// Leaves Code at the enum's zero value and Msg null; Message comes from the base Exception
        /// and holds its generic default text.
        /// </summary>
        public VipCustomException() { }

        /// <summary>
        /// 带异常信息的构造方法
        /// </summary>
        /// <param name="code_"></param>
        /// <param name="msg_"></param>
        public VipCustomException(VipNumberException code_, string msg_)
        {
            // Code and Msg live only in these properties. The base constructor gets no message, so
            // Message does not carry msg_ and handlers should read Msg.
            this.Code = code_;
            this.Msg = msg_;
        }
    }
}
