/*
 * Numbers every bill kind. Each member's EnumDescription holds a code prefix, a Chinese caption
 * and a number that equals the member's value in every entry. Values are grouped by hundreds: 1xx
 * purchase, 2xx sales and retail, 3xx stock movement and production, 4xx payments and expenses,
 * 5xx receivables, payables and invoices, 6xx points and member top-up, 998–999 opening balances
 * and 1000 extension. Declaration order does not follow value order.
 */
namespace D9.Model.Bill
{
    /// <summary>
    /// 单据编码
    /// </summary>
    public enum BillType
    {
        /// <summary>
        /// 空
        /// </summary>
        [EnumDescription("", "无", 0)]
        None = 0,

        #region ---商品单据 - 购进部分 ---
        /// <summary>
        /// Only the core kinds from here to 602, except 509, carry a two-letter prefix, and no
        /// prefix repeats among them. The empty prefix is shared by all the other members, so it
        /// does not pick out one kind.
        /// </summary>
        [EnumDescription("CD", "采购订单", 100)]
        BuyOrderBill = 100,
        [EnumDescription("CR", "采购入库单", 101)]
        BuyBill = 101,
        [EnumDescription("CT", "采购退货单", 102)]
        BuyBackBill = 102,
        #endregion

        #region ---商品单据 - 售出部分 ---
        [EnumDescription("XD", "销售订单", 200)]
        SaleOrderBill = 200,
        [EnumDescription("XC", "销售出库单", 201)]
        SaleBill = 201,
        [EnumDescription("XT", "销售退货单", 202)]
        SaleBackBill = 202,
        #endregion

        #region ---商品单据 - 进销部分 ---
        [EnumDescription("DB", "同价调拨单", 301)]
        AllotBill = 301,
        [EnumDescription("TJ", "调价单", 302)]
        AdjustPriceBill = 302,
        [EnumDescription("QR", "其他入库单",303)]
        OtherInBill = 303,
        [EnumDescription("QC", "其他出库单", 304)]
        OtherOutBill = 304,
        /// <summary>
        /// AssemblyBill (310) is declared between 304 and 305. Explicit values, not positions, fix
        /// the numbering, so moving or inserting a member leaves the others unchanged as long as
        /// each keeps its value and the matching third attribute argument.
        /// </summary>
        [EnumDescription("CZ", "生产拆装单", 310)]
        AssemblyBill = 310,
        [EnumDescription("BS", "报损单", 305)]
        MinusStockBill = 305,
        [EnumDescription("BY", "报溢单",306)]
        PlusStockBill = 306,
        [EnumDescription("PD", "库存盘点",307)]
        StockCheckBill = 307,
        [EnumDescription("DS","调拨申请单",308)]
        AllotReqBill=308,
        [EnumDescription("CB", "变价调拨单", 309)]
        AllotDifBill = 309,
        /// <summary>
        /// 生产模板单
        /// </summary>
        [EnumDescription("CM", "生产模板", 311)]
        ProduceModelBill = 311,
        #endregion

        #region ---资金单据 - 付款部分---
        /// <summary>
        /// 4xx covers payment, receipt, cash and general expense, other income and transfer bills,
        /// 401–406; 400 is left free.
        /// </summary>
        [EnumDescription("FK", "付款单", 401)]
        PaymentBill = 401,
        [EnumDescription("SK", "收款单", 402)]
        GatheringBill = 402,
        [EnumDescription("XF", "现金费用单", 403)]
        CashBill = 403,
        [EnumDescription("FY", "一般费用单", 404)]
        GeneralBill = 404,
        [EnumDescription("QS", "其它收入",405)]
        OtherMoneyBill = 405,
        [EnumDescription("ZK", "转款单",406)]
        TransfersBill = 406,
        #endregion

        #region ---资金单据 - 收付部分---
        /// <summary>
        /// 5xx covers receivable and payable increases and decreases, funds increases and
        /// decreases, and purchase and sales invoices (501–508), followed by BizCredence at 509.
        /// </summary>
        [EnumDescription("RZ", "应收增加", 501)]
        ARAddBill = 501,
        [EnumDescription("RJ", "应收减少", 502)]
        ARMinusBill = 502,
        [EnumDescription("PZ", "应付增加", 503)]
        APAddBill = 503,
        [EnumDescription("PJ", "应付减少", 504)]
        APMinusBill = 504,
        [EnumDescription("ZZ", "资金增加", 505)]
        InFundsBill = 505,
        [EnumDescription("ZJ", "资金减少", 506)]
        OutFundsBill = 506,
        [EnumDescription("CP", "采购发票", 507)]
        PchInvoiceBill = 507,
        [EnumDescription("XP", "销售发票", 508)]
        SellInvoiceBill = 508,
        /// <summary>
        /// 业务传票：代码未给出它的编号和编号前缀，取本组（5xx）其后的 509
        /// </summary>
        [EnumDescription("", "业务传票", 509)]
        BizCredence = 509,
        #endregion

        #region ---三选项 - 积分部分---
        /// <summary>
        /// 6xx covers point exchange, point adjustment and member top-up, 600–602.
        /// </summary>
        [EnumDescription("EC", "积分兑换单", 600)]
        ExchangeBill = 600,
        [EnumDescription("AD", "积分调整单", 601)]
        AdjustBill = 601,
        [EnumDescription("HC", "会员充值单", 602)]
        VipChargeBill = 602,
        #endregion

        #region ---三选项 - 期初---
        /// <summary>
        /// 期初应付
        /// </summary>
        [EnumDescription("", "期初应付", 999)]
        InitAPBill = 999,

        /// <summary>
        /// 期初应收
        /// </summary>
        [EnumDescription("", "期初应收", 998)]
        InitARBill = 998,
        #endregion

        #region ---其它行业的单据---
        /// <summary>
        /// Kinds the bill page tells apart (retail, assembly, receipt, processing) that this edition
        /// has no bill or posting class for; numbered in the hundreds of their group.
        /// </summary>
        [EnumDescription("", "零售单", 203)]
        SaleRetails = 203,
        /// <summary>
        /// 203–209 continue the sales numbering after SaleBackBill (202), and 312–322 continue the
        /// stock numbering after ProduceModelBill (311), so no value collides with a core kind.
        /// </summary>
        [EnumDescription("", "零售退货单", 204)]
        SaleRetailsReturn = 204,
        [EnumDescription("", "调出单", 205)]
        Asport = 205,
        [EnumDescription("", "销售出库通知单", 206)]
        SalesOutboundOrder = 206,
        [EnumDescription("", "销售出库", 207)]
        SalesOutbound = 207,
        [EnumDescription("", "批量修改单", 208)]
        BatchUpdate = 208,
        [EnumDescription("", "手工修改单", 209)]
        HandUpdate = 209,
        [EnumDescription("", "组装单", 312)]
        BumAssembly = 312,
        [EnumDescription("", "组装退回单", 313)]
        BumAssemblyRet = 313,
        [EnumDescription("", "完工入库单", 314)]
        CompleteReceipt = 314,
        [EnumDescription("", "入库单", 315)]
        Receipt = 315,
        [EnumDescription("", "入库退回单", 316)]
        ReceiptRet = 316,
        [EnumDescription("", "领料退回单", 317)]
        IssueReturn = 317,
        /// <summary>
        /// 318–322 use Chinese identifiers; code names them exactly as written, for example
        /// BillType.受托加工单.
        /// </summary>
        [EnumDescription("", "受托加工单", 318)]
        受托加工单 = 318,
        [EnumDescription("", "受托加工验收单", 319)]
        受托加工验收单 = 319,
        [EnumDescription("", "受托加工领料单", 320)]
        受托加工领料单 = 320,
        [EnumDescription("", "材料出库单", 321)]
        材料出库单 = 321,
        [EnumDescription("", "金料回收单", 322)]
        金料回收单 = 322,
        #endregion

        /// <summary>
        /// 扩展单据编号始终要从1000开始
        /// </summary>
        [EnumDescription("", "扩展单据", 1000)]
        ExtBill = 1000,

        #region ---库存同步用到的单据---
        /// <summary>
        /// Kinds the online-shop stock sync counts as stock bills that no other bill kind stands for;
        /// numbered in the hundreds of their group (1xx purchase, 3xx stock), not in 8xx, which is no group.
        /// </summary>
        [EnumDescription("", "采购款到发货", 103)]
        采购款到发货 = 103,
        /// <summary>
        /// 323 and 324 follow 322, and 103 follows BuyBackBill (102), which keeps every value
        /// unique across the enum.
        /// </summary>
        [EnumDescription("", "库存调整单", 323)]
        库存调整单 = 323,
        [EnumDescription("", "调拨退货单", 324)]
        调拨退货单 = 324,
        #endregion

        /// <summary>
        /// 销售预估毛利（ERP）：单据导入拒绝这一种；编号随销售单据（2xx）
        /// </summary>
        [EnumDescription("", "销售预估毛利", 210)]
        销售预估毛利ByERP = 210
    }
}
