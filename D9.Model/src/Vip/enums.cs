using System.Data.SqlClient;

namespace D9.Model.Vip
{
    public enum RewordType
    {
        [EnumDescription("无积分奖励")]
        None = 0,
        /// <summary>
        /// The first placeholder takes the weekday name and the second the multiplier, so argument
        /// order must follow the text.
        /// </summary>
        [EnumDescription("每周{0}{1}倍积分奖励")]
        WeekDay = 1,
        [EnumDescription("会员生日{0}倍积分奖励")]
        BirthDay = 2,
        /// <summary>
        /// Placeholders are start date, end date, then multiplier.
        /// </summary>
        [EnumDescription("指定日期({0}到{1}){2}倍积分奖励")]
        SpeicalDay = 3,
        /// <summary>
        /// The reward names read by the score rules; each equals the member above of the same
        /// value and takes its description from it.
        /// </summary>
        NoneRewared = None,
        WeekRewared = WeekDay,
        BirthdayRewared = BirthDay,
        SpecifiedDayRewared = SpeicalDay
    }

    /// <summary> 
    /// 计算类型
    /// </summary> 
    public enum DeductionTypes
    {
        /// <summary> 
        /// 全额
        /// </summary> 
        Total = 1,

        /// <summary> 
        /// 比例
        /// </summary> 
        Proportion = 2

    }

    /// <summary> 
    /// 按什么计算积分
    /// </summary> 
    public enum ScoreTypes
    {

        /// <summary> 
        /// 按单次消费金额积分
        /// </summary> 
        [EnumDescription("按单次消费金额积分，每消费{0}元，积{1}分，{2}。")]
        TotalMoney = 1,
        PtypeDetails = 2,
        /// <summary> 
        /// 按单据金额（款项）积分，同 TotalMoney
        /// </summary> 
        BillMoney = TotalMoney,
        /// <summary> 
        /// 按商品明细积分，同 PtypeDetails
        /// </summary> 
        Goods = PtypeDetails

    }

    public enum GoodsScoreTypes
    {
        /// <summary> 
        ///  未设置
        /// </summary>
        Null = 0,
        /// <summary> 
        ///  按商品
        /// </summary>
        [EnumDescription("按单次商品积分，每消费{0}元，积{1}分，{2}。")]
        Goods = 1,
        /// <summary> 
        ///  按商品分类
        /// </summary>
        [EnumDescription("按单次商品分类：{0}积分，每消费{1}元，积{2}分，{3}。")]
        GoodsType = 2

    }
    /// <summary>
    ///达到升级所需条件积分
    /// </summary>
    public enum LevelUpTypes
    {
        //消费金额积分
        MoneyAdd = 1,
        //累计积分倍数
        IntegralOver = 2,
        /// <summary>
        /// 按累计金额（TotalMoney 对 LevelUpMoney）升级，同 MoneyAdd（VipCardDAL.CheckTypeIsMatch 的 1）
        /// </summary>
        Charge = MoneyAdd,
        /// <summary>
        /// 按积分余额（CentBalance 对 LevelUpCent）升级，同 IntegralOver（VipCardDAL.CheckTypeIsMatch 的 2）
        /// </summary>
        Product = IntegralOver
    }

    //VIP卡编号错误判断
    public enum VipNumberException
    {
        /// <summary>
        /// Negative so it cannot match a valid card number result.
        /// </summary>
        Fatal = -1,
        /// <summary>
        /// 会员卡或其积分方式设置异常
        /// </summary>
        CardError = -2,
        /// <summary>
        /// 会员信息或积分设置不符，不能记积分
        /// </summary>
        ReverseBalance = -3
    }

    //记录积分的类型
    public enum ScoreRecordType
    {
        /// <summary>
        /// No explicit values, so these run 0 to 3; inserting a member renumbers the rest.
        /// </summary>
        None,
        Total,
        Goods,
        GoodsType,
        /// <summary>
        /// 按消费金额记的积分，同 Total
        /// </summary>
        Turnover = Total,
        /// <summary>
        /// 按商品记的积分，同 Goods
        /// </summary>
        GoodsScore = Goods,
        /// <summary>
        /// 按商品分类记的积分，同 GoodsType
        /// </summary>
        GoodsTypeScore = GoodsType
    }

    /// <summary>
    /// Values match System.DayOfWeek (Sunday = 0 through Saturday = 6), so a cast between the two
    /// keeps the day; None = -1 sits outside that range and has an empty description.
    /// </summary>
    public enum WeekDay
    {
        [EnumDescription("")]
        None = -1,
        [EnumDescription("周日")]
        Sunday = 0,
        [EnumDescription("周一")]
        Monday = 1,
        [EnumDescription("周二")]
        Tuesday = 2,
        [EnumDescription("周三")]
        Wednesday = 3,
        [EnumDescription("周四")]
        Thursday = 4,
        [EnumDescription("周五")]
        Friday = 5,
        [EnumDescription("周六")]
        Saturday = 6
    }


}
