/*
 * Is the row type for StockCheckBillModel, written as auto-properties. WhsPtName starts null, and
 * ProductDate and EndDate are nullable DateTime values that stay null until set.
 */
using System;

namespace D9.Model.Bill.Stock
{
    public class StockCheckBillDetail : GoodsBillDetail
    {
        public int Ppt1ID { get; set; }
        public int Ppt2ID { get; set; }
        public int WhsID { get; set; }
        public int WhsPtID { get; set; }
        public string WhsPtName { get; set; }
        public decimal StockQty { get; set; }
        public decimal CheckQty { get; set; }
        /// <summary>
        /// Is stored, not computed from StockQty and CheckQty.
        /// </summary>
        public decimal PLQty { get; set; }
        public decimal CostPrice { get; set; }
        public DateTime? ProductDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsSelectBatch { get; set; }
    }
}
