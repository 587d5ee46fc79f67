namespace D9.Model.SysSet
{
    /// <summary>
    /// 审核项
    /// </summary>
    public enum AuditItem
    {
        /// <summary>
        /// 单据必须全部审核
        /// </summary>
        [EnumDescription("必须全部审核", "")]
    Must=1,
        /// <summary>
        /// 商品采购价格高于
        /// </summary>
        [EnumDescription("商品{0}采购价格（{1}）高于{2}（{3}）", "100,101")]
        AbovePrice = 2,
        /// <summary>
        /// 单据金额达到
        /// </summary>
        [EnumDescription("单据金额达到{0}", "100,101,200,201")]
        TotalLimit = 3,
        /// <summary>
        /// 超出库存上限
        /// </summary>
        [EnumDescription("商品{0}当前库存{1}采购数量{2}后将超过库存上限{3}", "100")]
        StockUBound = 4,
        /// <summary>
        /// 付款金额达到
        /// </summary>
        [EnumDescription("付款金额达到{0}", "101,202")]
        PTotalUBound = 5,
        /// <summary>
        /// 收款金额达到
        /// </summary>
        [EnumDescription("收款金额达到{0}", "102,201")]
        GTotalUBound = 6,
        /// <summary>
        /// 超过审批限额
        /// </summary>
        [EnumDescription("单据金额高于等于{0}元审核", "102,202,301,309,303,304,401,402,403,404,405,406,501,502,503,504")]
        TotalUBound = 7,
        /// <summary>
        /// 存在赠品
        /// </summary>
        [EnumDescription("存在赠品", "200,201")]
        HasGift = 8,
        /// <summary>
        /// 审核项 商品销售低于成本
        /// </summary>
        [EnumDescription("商品{0}售价小于等于成本价", "200,201")]
        BelowCost = 9,
        /// <summary>
        /// 有超期应收款
        /// </summary>
        [EnumDescription("有超期有应收款", "200,201")]
        NotDeal = 10,
        /// <summary>
        /// 商品销售价格低于某值
        /// </summary>
        [EnumDescription("商品{0}销售价格（{1}）低于{2}（{3}）", "200,201")]
        BelowPrice = 11,
        /// <summary>
        /// 售价低于往来单位预设价
        /// </summary>
        [EnumDescription("商品{0}低于往来单位对应预设价", "200,201")]
        BelowBPrice = 12,
        /// <summary>
        /// 检验单位: offered on every bill type, not an item of the audit reasons
        /// </summary>
        [EnumDescription("检验单位", "")]
        检验单位 = 13
    }
}
