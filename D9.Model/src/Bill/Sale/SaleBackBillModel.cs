/*
 * Is a header over SaleBackBillDetail rows. It holds a Btype, a warehouse, totals, MulAccount
 * settlement, invoice flags, and a CentRule with deduction and exchange amounts. MulAccount starts
 * empty and IsInvoice starts at 1.
 */
using System.Collections.Generic;
using D9.Model.Bill.Accounts;

namespace D9.Model.Bill.Sale
{
    public class SaleBackBillModel : BillModel<SaleBackBillDetail>
    {
        public int BTypeID = default(int);
        public string BTypeName = string.Empty;

        public int WhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal BTDTotal = default(decimal);

        public decimal Total = default(decimal);

        public decimal ServiceTotal = default(decimal);

        public decimal Privilege = default(decimal);

        public decimal PayRecTotal = default(decimal);

        public int FinanceID = default(int);

        public List<BillAccount> MulAccount = new List<BillAccount>();
        
        public int IsAccounts = default(int);

        public int IsInvoice = 1;

        /// <summary>
        /// 是否开票：是、否（导入时填写，检查后得到 IsInvoice）
        /// </summary>
        public string IsInvoiceStr = string.Empty;

        /// <summary>
        /// Is a string that starts empty; IsDeduction, DeductionCent and ExchangeCent below start
        /// at zero.
        /// </summary>
        public string CentRule = string.Empty;

        public int IsDeduction = default(int);

        public decimal DeductionCent = default(decimal);

        public decimal ExchangeCent = default(decimal);

        public decimal BeforeArTotal = default(decimal);
    }
}
