/*
 * Gives the invoice report's condition keys. Each constant's value equals its own name, so a key
 * put into the query hash matches the procedure parameter of the same name without the @.
 */
namespace D9.Report
{
    /// <summary>
    /// 发票报表的查询条件键名，与查询过程的参数同名（不带 @）
    /// </summary>
    public static class QueryKeys
    {
        public const string BTypeID = "BTypeID";
        public const string ElyID = "ElyID";
        public const string BillTypeID = "BillTypeID";
        public const string BillType = "BillType";
        public const string BillCode = "BillCode";
        /// <summary>
        /// Each ...Match key holds a LikeType value (0 contains, 1 equals) for the text condition
        /// just before it. The same applies to InvoiceBillCodeMatch and InvoiceCodeMatch.
        /// </summary>
        public const string BillCodeMatch = "BillCodeMatch";
        /// <summary>
        /// The Start/End pairs bound the bill date here and the invoice date further down. Each
        /// pair is a range filter on one date.
        /// </summary>
        public const string BillStartDate = "BillStartDate";
        public const string BillEndDate = "BillEndDate";
        public const string InvoiceBillCode = "InvoiceBillCode";
        public const string InvoiceBillCodeMatch = "InvoiceBillCodeMatch";
        public const string InvoiceCode = "InvoiceCode";
        public const string InvoiceCodeMatch = "InvoiceCodeMatch";
        public const string InvoiceMode = "InvoiceMode";
        public const string InvoiceType = "InvoiceType";
        public const string InvoiceStartDate = "InvoiceStartDate";
        public const string InvoiceEndDate = "InvoiceEndDate";
        public const string InvoiceTotal = "InvoiceTotal";
        public const string CheckStt = "CheckStt";
        public const string IsHistory = "IsHistory";
        public const string TotalSum = "TotalSum";
        public const string TaxTotal = "TaxTotal";
    }
}
