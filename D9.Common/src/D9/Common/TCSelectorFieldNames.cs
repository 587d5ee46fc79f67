/*
 * Holds string constants that the selector pages and their data classes use as parameter and
 * context keys. Several classes repeat the same text, such as GridData, ParID, Search and
 * SearchStr. A value stored under one class's constant can therefore be read through another's,
 * and changing the text in one class breaks that match.
 */
namespace D9.Common
{
    // Parameter and context names of the selector pages, each the constant's own name, as the
    // selector data classes read them.
    /// <summary>
    /// 基本资料查询参数名
    /// </summary>
    public static class BaseModelField
    {
        /// <summary>
        /// This has the same text as TCEtypeFieldNames.SearchStr, TCKtypeFieldNames.SearchStr and
        /// TCOperatorFieldNames.SearchStr.
        /// </summary>
        public const string SearchStr = "SearchStr";
    }

    /// <summary>
    /// 账户选择的参数名
    /// </summary>
    public static class ATypeFieldNames
    {
        public const string VipCardID = "VipCardID";
    }

    /// <summary>
    /// 账户选择的参数名
    /// </summary>
    public static class TCAtypeFieldNames
    {
        public const string FinanceID = "FinanceID";
    }

    /// <summary>
    /// 自定义资料选择的参数名和上下文名
    /// </summary>
    public static class TCCustomInfoNames
    {
        /// <summary>
        /// This is the only constant in these classes that is named AddLimit.
        /// </summary>
        public const string AddLimit = "AddLimit";
        public const string CustTypeName = "CustTypeName";
        public const string GridData = "GridData";
        public const string ParID = "ParID";
    }

    /// <summary>
    /// 部门选择的参数名和上下文名
    /// </summary>
    public static class TCDtypeFieldNames
    {
        /// <summary>
        /// GridData is repeated in TCCustomInfoNames, TCEtypeFieldNames, TCMulAtypeFieldNames and
        /// TCOperatorFieldNames.
        /// </summary>
        public const string GridData = "GridData";
        public const string IsOverLevel = "IsOverLevel";
        /// <summary>
        /// ParID is shared with TCCustomInfoNames and TCKtypeFieldNames.
        /// </summary>
        public const string ParID = "ParID";
        public const string Search = "Search";
    }

    /// <summary>
    /// 职员选择的参数名和上下文名
    /// </summary>
    public static class TCEtypeFieldNames
    {
        public const string DeptID = "DeptID";
        public const string GridData = "GridData";
        public const string IsBill = "IsBill";
        /// <summary>
        /// PageNo appears only here, so only the staff selector carries this key.
        /// </summary>
        public const string PageNo = "PageNo";
        public const string Search = "Search";
        public const string SearchStr = "SearchStr";
    }

    /// <summary>
    /// 仓库选择的参数名和上下文名
    /// </summary>
    public static class TCKtypeFieldNames
    {
        public const string DataTableTree = "DataTableTree";
        public const string ParID = "ParID";
        public const string Search = "Search";
        public const string SearchStr = "SearchStr";
        public const string WhsID = "WhsID";
    }

    /// <summary>
    /// 结算账户行的上下文名
    /// </summary>
    public static class TCLine_FinanceFieldNames
    {
        /// <summary>
        /// These keys are used for a settlement-account line, which is separate from the
        /// TCMulAtypeFieldNames parameters.
        /// </summary>
        public const string MulAtypeData = "MulAtypeData";
        public const string Total = "Total";
        public const string TotalDit = "TotalDit";
    }

    /// <summary>
    /// 多账户结算的参数名和上下文名
    /// </summary>
    public static class TCMulAtypeFieldNames
    {
        public const string GridData = "GridData";
        public const string IsWeiXin = "IsWeiXin";
        public const string PayRecType = "PayRecType";
    }

    /// <summary>
    /// 操作员选择的参数名和上下文名
    /// </summary>
    public static class TCOperatorFieldNames
    {
        public const string GridData = "GridData";
        public const string Search = "Search";
        public const string SearchStr = "SearchStr";
        public const string ShowAdmin = "ShowAdmin";
        public const string ShowCreator = "ShowCreator";
    }

    /// <summary>
    /// 账户选择的收付类型：P 付款（选择数据类的缺省值）
    /// </summary>
    public static class TCAtypeFieldValues
    {
        /// <summary>
        /// This is a value rather than a key. It is compared with the payment/receipt type, for
        /// which TCMulAtypeFieldNames.PayRecType is the key.
        /// </summary>
        public const string P = "P";
    }
}
