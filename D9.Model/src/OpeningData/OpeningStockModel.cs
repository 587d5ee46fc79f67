using System.Collections.Generic;
using D9.Model.Bill;
using D9.Interface.Model;

namespace D9.Model.OpeningData
{
    /// <summary>
    /// 期初库存的数据模型
    /// </summary>
    public class OpeningStockModel : IModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public int StockID;

        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID;

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID;

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price;

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty;

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total;

        /// <summary>
        /// 串号
        /// </summary>
        public List<BillSerial> Serials=new List<BillSerial>();

        /// <summary>
        /// 库存详细信息
        /// </summary>
        public List<OpeningStockDetail> details = new List<OpeningStockDetail>();
    }

    /// <summary>
    /// 库存详细信息
    /// </summary>
    public class OpeningStockDetail
    {
        /// <summary>
        /// 库存详细ID
        /// </summary>
        public int StockDetailID;

        /// <summary>
        /// 控制批号为1
        /// </summary>
        public int WhsPtID;

        /// <summary>
        /// Ppt1ID 串号属性
        /// </summary>
        public int Ppt1ID;

        /// <summary>
        /// ppt2ID 保质期属性
        /// </summary>
        public int Ppt2ID;

        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNumber=string.Empty;

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProductDate=string.Empty;

        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate = string.Empty;

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty;

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal;

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice;

        /// <summary>
        /// 串号列表
        /// </summary>
        public List<BillSerial> Serials=new List<BillSerial>();
    }
}
