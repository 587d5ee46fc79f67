/*
 * Is a purchase header over BuyBillDetail rows. It adds a Btype and a logistics Btype, money
 * totals, freight, a MulAccount list and invoice fields. Amounts start at zero and MulAccount is
 * created empty.
 */
using System.Collections.Generic;
using D9.Model.Bill.Accounts;
namespace D9.Model.Bill.Buy
{
    /// <summary>
    /// 描述：采购单
    /// 创建时间：2014-01-09
    /// </summary>
    public class BuyBillModel : BillModel<BuyBillDetail>
    {
        public int BTypeID = default(int);

        public string BTypeName = string.Empty;//往来单位名称

        public int WhsID = default(int);

        public decimal PayRecTotal = default(decimal);

        public int FinanceID = default(int);
       
        /// <summary>
        /// LogistBtypeID and LogistBtypeName are separate from BTypeID and BTypeName, so one bill
        /// can name two different Btypes.
        /// </summary>
        public int LogistBtypeID = default(int);

        public string LogistBtypeName = "";//物流单位名称

        public decimal Freight = default(decimal);

        public decimal FreightTotal = default(decimal);

        public int FreightFinanceID = default(int);

        public decimal BillQty = default(decimal);

        public decimal BTDTotal = default(decimal);

        public decimal Total = default(decimal);

        public decimal ServiceTotal = default(decimal);

        public decimal Privilege = default(decimal);

        public int IsAccounts = default(int);
        
         public List<BillAccount> MulAccount = new List<BillAccount>();

         /// <summary>
         /// Starts at 1. IsInvoiceStr beside it is a separate string, and nothing here keeps the
         /// two in step.
         /// </summary>
         public int IsInvoice = 1;
         public string IsInvoiceStr = string.Empty;
         public decimal BeforeApTotal = default(decimal);

    }
}
