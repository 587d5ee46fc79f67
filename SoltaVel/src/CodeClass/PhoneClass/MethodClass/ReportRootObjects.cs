using SoltaVel.Common;

namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    /// <summary>
    /// 库存报表 传参模型
    /// </summary>
    public class GetStockReportRootObject : PubInterModel
    {
        /// <summary>
        /// 商品类别路径或商品ID，"00000" 为顶级
        /// </summary>
        public string PTypeID_ { get; set; }
        /// <summary>
        /// 仓库类别路径或仓库ID
        /// </summary>
        public string KTypeID_ { get; set; }
        public string SortID { get; set; }
        /// <summary>
        /// 1：不显示零库存
        /// </summary>
        public int NotZero { get; set; }
        /// <summary>
        /// 0：表结构未合并
        /// </summary>
        public int classLinear { get; set; }
        /// <summary>
        /// 页码，从 1 起
        /// </summary>
        public string CountNub { get; set; }
    }

    /// <summary>
    /// 业务往来明细账 传参模型
    /// </summary>
    public class GetBTypeAPTotalLinearReportRootObject : PubInterModel
    {
        /// <summary>
        /// 往来单位类别路径或往来单位ID
        /// </summary>
        public string BTypeID_ { get; set; }
        public string CountNub { get; set; }
    }

    /// <summary>
    /// 科目横向总计账 传参模型
    /// </summary>
    public class GetATypeTotalReportRootObject : PubInterModel
    {
        /// <summary>
        /// 科目路径，为空时取 "00001"
        /// </summary>
        public string ATypeID_ { get; set; }
        public string SortID { get; set; }
        public string CountNub { get; set; }
    }

    /// <summary>
    /// 单据列表 传参模型
    /// </summary>
    public class GetBillReportOfBillListRootObject : PubInterModel
    {
        /// <summary>
        /// Woolorder：订单；其他：库存、收付款、费用单据
        /// </summary>
        public string IsBusiness { get; set; }
        public string BillType { get; set; }
        public string ETypeID_ { get; set; }
        public string DTypeID_ { get; set; }
        public string PTypeID_ { get; set; }
        public string BTypeID_ { get; set; }
        public string KTypeID_ { get; set; }
        public string BillCode { get; set; }
        public string Comment { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// 交货日期范围
        /// </summary>
        public string JHBeginDate { get; set; }
        public string JHEndDate { get; set; }
        /// <summary>
        /// 订单完成状态：空为全部，"0" 未完成，其他为已完成
        /// </summary>
        public string ZT { get; set; }
        public string CountNub { get; set; }
    }

    /// <summary>
    /// 单据详情 传参模型
    /// </summary>
    public class GetBillReportOfBillHeadRootObject : PubInterModel
    {
        public string BillNumberID { get; set; }
        public string BillType { get; set; }
        /// <summary>
        /// Woolaudit、Wooldraft、Woolprocess：单据；Woolorder：订单
        /// </summary>
        public string IsBusiness { get; set; }
    }
}
