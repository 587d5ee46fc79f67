using System;

namespace D9.Model.Bill
{
    /// <summary>
    /// 采购订单
    /// 单据类型：61
    /// </summary>
    public class BuyOrderBillModel : BillModel<BuyOrderBillDetail>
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
        /// 要求到货日期
        /// </summary>
        public DateTime DlvDate = DateTime.Now;
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName = string.Empty;
    }
    /// <summary>
    /// 采购订单明细
    /// </summary>
    public class BuyOrderBillDetail:GoodsBillDetail
    {
        /// <summary>
        /// 商品一级类别ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商品二级类别ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 货位ID
        /// </summary>
        public int WhsPtID = 0;
       /// <summary>
       /// 进货不含税价
       /// </summary>
        public decimal DiscPrice = 0;
        /// <summary>
        /// 进货含税价
        /// </summary>
        public decimal TaxPrice = 0;
        /// <summary>
        /// 进货不含税金额
        /// </summary>
        public decimal DiscTotal = 0;
        /// <summary>
        /// 进货含税金额
        /// </summary>
        public decimal TaxTotal = 0;
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount = 0;
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate = 0;
        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax = 0;
        /// <summary>
        /// 赠品标志
        /// </summary>
        public bool Gift=false; 
        /// <summary>
        /// 进货价
        /// </summary>
        public decimal Price = 0;
        /// <summary>
        /// 含折扣，含税金额
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 配送价ID
        /// </summary>
        public decimal PriceID = 0;
        /// <summary>
        /// 供应商商品编码
        /// </summary>
        public string BtypeGoodsNo = string.Empty;                //供应商商品编码

    }
}
