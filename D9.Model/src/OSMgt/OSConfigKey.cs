namespace D9.Model.OSMgt
{
    /// <summary>
    /// 网店对接配置键
    /// </summary>
    public enum OSConfigKey
    {
        /// <summary>
        /// Zero means no key, so an unset value never reads a stored setting.
        /// </summary>
        None=0,

        /// <summary>
        /// 网店订单自动生成的出库/退货单往来单位
        /// </summary>
        [EnumDescription("OS_PostConfig","销售出库/退货单往来单位")]
        SaleBTypeID=1,
        /// <summary>
        /// 网店订单对应的扣费的费用单往来单位
        /// </summary>
        [EnumDescription("OS_PostConfig", "费用单（商城扣费）")]
        ShopFeeBTypeID = 2,
        /// <summary>
        /// 货到付款订单对应的费用单往来单位
        /// </summary>
        [EnumDescription("OS_PostConfig", "费用单（货到付款服务费）")]
        CODFeeBTypeID = 3,
        /// <summary>
        /// 网店订单出库/退货单上付款金额反写的账户名称
        /// </summary>
        [EnumDescription("OS_PostConfig", "单据付款项")]
        PayFinanceID = 4,
        /// <summary>
        /// 网店订单出库/退货单上收款金额反写的账户名称
        /// </summary>
        [EnumDescription("OS_PostConfig", "单据收款项")]
        RecFinanceID = 5,
        /// <summary>
        /// 商城扣费账户
        /// </summary>
        [EnumDescription("OS_PostConfig", "商城扣费")]
        ShopFeeFinanceID = 6,
        /// <summary>
        /// 退商城扣费账户
        /// </summary>
        [EnumDescription("OS_PostConfig", "退商城扣费")]
        BackFeeFinanceID = 7,
        /// <summary>
        /// 货到付款服务费账户
        /// </summary>
        [EnumDescription("OS_PostConfig", "货到付款服务费")]
        CODFeeFinanceID = 8,
        /// <summary>
        /// 物流运输费用账户
        /// </summary>
        [EnumDescription("OS_PostConfig", "物流运输费用")]
        FFeeFinanceID = 9,
        /// <summary>
        /// 运费结算的付款账户
        /// </summary>
        [EnumDescription("OS_PostConfig", "运费结算付款项")]
        FPayFinanceID = 10,

        /// <summary>
        /// 网店订单单据摘要，即单据摘要如“淘宝订单[169222678386338].{0}”
        /// </summary>
        [EnumDescription("OS_OtherConfig","网店订单单据摘要",1)]
        Summary=11,

        /// <summary>
        /// 用于插入单据备注，即买家留言
        /// </summary>
        [EnumDescription("OS_OtherConfig","买家留言",2)]
        BuyerMsg=12,
        /// <summary>
        /// 用于插入的单据备注，即卖家备忘录
        /// </summary>
        [EnumDescription("OS_OtherConfig","卖家备注",3)]
        SellerRemark=13,
        /// <summary>
        /// 用于插入的单据备注，即收货地址
        /// </summary>
        [EnumDescription("OS_OtherConfig","收货人地址",4)]
        Address=14,
        /// <summary>
        /// 用于插入的单据备注，即收货人联系地址
        /// </summary>
        [EnumDescription("OS_OtherConfig","联系方式",5)]
        Connect=15,
        /// <summary>
        /// 用于插入的单据备注，即收货人
        /// </summary>
        [EnumDescription("OS_OtherConfig", "收货人姓名", 6)]
        Receiver = 16,
        /// <summary>
        /// 用于插入的单据备注，即买家账号
        /// </summary>
        [EnumDescription("OS_OtherConfig", "买家账号", 7)]
        BuyerAccount = 17,
        /// <summary>
        /// 生成单据时，是否更新商城库存
        /// </summary>
        [EnumDescription("OS_OtherConfig", "商品数量更新方式", 8)]
        UpdateStockType = 18,
        /// <summary>
        /// 生成物流单据时，是否生成对应的出库/退货单
        /// </summary>
        [EnumDescription("OS_OtherConfig", "生成物流单据处理方式", 9)]
        SaveType = 19,
        /// <summary>
        /// 保存为1时，生成物流单据时，如果是损坏退货订单，自动生成对应的报损单
        /// </summary>
        [EnumDescription("OS_OtherConfig", "损坏退货订单自动生成报损单", 10)]
        BackToLoss = 20,
        /// <summary>
        /// 下载网店普通订单时，抬头里的经手人名称(发货、收货)按台帐亦或预设经手人键值下载
        /// </summary>
        [EnumDescription("OS_OtherConfig", "经手人名称下载条件过滤匹配方式", 11)]
        ElyNameMatch = 21,
        /// <summary>
        /// 下载网店普通订单时，匹配台帐经手人名称筛选的关键字
        /// </summary>
        [EnumDescription("OT_OtherConfig", "经手人名称下载条件过滤关键字", 1)]
        ElyNameKey = 22,
        /// <summary>
        /// 商家编码生成规则
        /// </summary>
        [EnumDescription("OS_OtherConfig", "商家编码生成规则", 12)]
        MerchantCodeRule = 23,
        /// <summary>
        /// 定时更新库存
        /// </summary>
        [EnumDescription("OS_OtherConfig", "定时更新库存", 13)]
        RegUpdateStock = 24,
        /// <summary>
        /// 定时更新库存间隔时间
        /// </summary>
        [EnumDescription("OS_OtherConfig", "定时更新库存间隔时间", 14)]
        RegTime = 25,
        /// <summary>
        /// 自动同步单据
        /// </summary>
        [EnumDescription("OS_OtherConfig", "自动同步单据", 15)]
        AutoSyncBill = 26,
        /// <summary>
        /// 自动同步单据间隔时间
        /// </summary>
        [EnumDescription("OS_OtherConfig", "自动同步单据间隔时间", 16)]
        AutoSyncTime = 27,
        /// <summary>
        /// 计价编码规则（进销存设置页面显示）
        /// </summary>
        [EnumDescription("OS_OtherConfig", "计价编码规则", 17)]
        ValuationCodeRule = 28
    }

    /// <summary>
    /// 网店对接中预置了两个费用项账户，可分别为每个网店设置不同账户
    /// </summary>
    public enum OSConfigKeyName
    {
        /// <summary>
        /// These numbers are separate from OSConfigKey values, so do not cast between the two
        /// enums.
        /// </summary>
        FFeeFinanceName = 1,    //物流运输费用
        FPayFinanceName = 2     //预置付款账户名称
    }
}
