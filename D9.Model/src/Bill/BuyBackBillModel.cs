using D9.Model.Bill.Accounts;
using System.Collections.Generic;

namespace D9.Model.Bill
{
    /// <summary>
    /// 采购退货单
    /// 单据类型：56
    /// </summary>
    public class BuyBackBillModel : BillModel<BuyBackBillDetail>
    {
        /// <summary>
        /// 往来账户ID
        /// </summary>
        public int BTypeID = 0;
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 实际退货收支总额
        /// </summary>
        public decimal PayRecTotal = 0;
        /// <summary>
        /// 实际退货收支款项类型
        /// </summary>
        public int FinanceID = 0;
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal BillQty = 0;
        /// <summary>
        /// 部门总折扣额
        /// </summary>
        public decimal BTDTotal = 0;
        /// <summary>
        /// 折扣后总额
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 会员卡服务金额
        /// </summary>
        public decimal ServiceTotal = 0;
        /// <summary>
        /// 本次优惠
        /// </summary>
        public decimal Privilege = 0;
        /// <summary>
        /// 往来单位认定标志
        /// 0不认定
        /// 1认定往来单位（应收应付）
        /// </summary>
        public int IsAccounts = 0;
        /// <summary>
        /// 单据认定前往来金额
        /// </summary>
        public decimal BeforeApTotal = 0;

        /// <summary>
        /// Supplier name, kept alongside BTypeID.
        /// </summary>
        public string BTypeName = string.Empty;

        /// <summary>
        /// 多笔账户记账明细
        /// </summary>
        public List<BillAccount> MulAccount = new List<BillAccount>();

        /// <summary>
        /// The invoice flag defaults to 1, not 0.
        /// </summary>
        public int IsInvoice = 1;

        /// <summary>
        /// 是否开票：是、否（导入时填写，检查后得到 IsInvoice）
        /// </summary>
        public string IsInvoiceStr = string.Empty;
    }
    /// <summary>
    /// 采购退货单明细
    /// </summary>
    public class BuyBackBillDetail : GoodsBillDetail
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 货位ID
        /// </summary>
        public int WhsPtID = 0;
        /// <summary>
        /// 商品一级类别ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商品二级类别ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 相同商品的采购进货价
        /// </summary>
        public decimal Price = 0;
        /// <summary>
        /// 相同商品的采购进货件折率
        /// </summary>
        public decimal Discount = 1;
        /// <summary>
        /// 相同商品的采购进货总额
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 实际商品税率
        /// </summary>
        public decimal TaxRate = 0;
        /// <summary>
        /// 实际退货不含税价
        /// </summary>
        public decimal DiscPrice = 0;

        /// <summary>
        /// 实际退货单价
        /// </summary>
        public decimal TaxPrice = 0;
        /// <summary>
        /// 实际退货合计不含折扣的金额
        /// </summary>
        public decimal DiscTotal = 0;

        /// <summary>
        /// 实际退货总价
        /// </summary>
        public decimal TaxTotal = 0;

        /// <summary>
        /// 实际税额
        /// </summary>
        public decimal Tax = 0;
        /// <summary>
        /// 实际未税成本价
        /// </summary>
        public decimal GoodsCostPrice = 0;
        /// <summary>
        /// 实际未税成本额
        /// </summary>
        public decimal GoodsCostTotal = 0;
        /// <summary>
        /// 赠品标志
        /// </summary>
        public bool Gift = false;
        /// <summary>
        /// 配送价ID
        /// </summary>
        public int PriceID = 0;
        /// <summary>
        /// 采购入库单子ID
        /// </summary>
        public int PchDID = 0;

        /// <summary>
        /// Batch selection flag and location name for the return line. They default to false and
        /// empty.
        /// </summary>
        public bool IsSelectBatch = false;
        public string WhsPtName = "";
        /// <summary>
        /// 1-输入不含税价，2-输入含税价
        /// </summary>
        public int InPutPrice = 1;
        /// <summary>
        /// These fields hide the same-named fields of GoodsBillDetail. Code that holds the line as
        /// a GoodsBillDetail reads and writes the base fields, not these.
        /// </summary>
        public string BatchNumber = string.Empty;                 //批次号
        public string ProductDate = string.Empty;                 //生产日期
        public string EndDate = string.Empty;                     //到期日期
        public string BtypeGoodsNo = string.Empty;                //供应商商品编码
    }
}
