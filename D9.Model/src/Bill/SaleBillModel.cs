/*
 * Is a sale header over SaleBillDetail rows. Besides the Btype, warehouse and money totals, it
 * holds a logistics Btype with freight, an Imprest amount, a MulAccount list, invoice flags, and
 * CentRule deduction and exchange fields.
 */
using System.Collections.Generic;
using D9.Model.Bill.Accounts;

namespace D9.Model.Bill
{
    public class SaleBillModel : BillModel<SaleBillDetail>
    {
        public int BTypeID = default(int);

        public string BTypeName = "";

        public int WhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal BTDTotal = default(decimal);

        public decimal Total = default(decimal);

        public decimal ServiceTotal = default(decimal);

        public decimal Privilege = default(decimal);

        public decimal PayRecTotal = default(decimal);

        public int FinanceID = default(int);

        public int LogistBtypeID = default(int);

        public string LogistBtypeName = "";

        public decimal Freight = default(decimal);

        /// <summary>
        /// Is a plain int starting at 0; FreightFinanceID and LogistBillNo nearby start at zero and
        /// empty.
        /// </summary>
        public int FreightType = default(int);

        public decimal FreightTotal = default(decimal);

        public int FreightFinanceID = default(int);

        public string LogistBillNo = "";

        public decimal Imprest = default(decimal);

        public int IsAccounts = default(int);
        public List<BillAccount> MulAccount = new List<BillAccount>();

        /// <summary>
        /// Starts at 1, while IsInvoiceStr at the end starts empty; the two are separate fields.
        /// </summary>
        public int IsInvoice = 1;
        public int IsDeduction = default(int);

        public string CentRule = string.Empty;
        public decimal DeductionCent = default(decimal);

        public decimal ExchangeCent = default(decimal);

        public string IsInvoiceStr = string.Empty;
    }
}
