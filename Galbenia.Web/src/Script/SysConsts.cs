/*
 * Shared key strings; only RowIndex is public, and the rest are internal to this assembly.
 */
namespace Galbenia.Web.Script {
    public static class SysConsts {
        /// <summary>
        /// As a public const, this value is compiled into calling assemblies, so changing it needs
        /// those callers rebuilt.
        /// </summary>
        public const string RowIndex = "__rowIndex";
        internal const string Subtotal = "__subtotal";
        internal const string SubtotalModel = "__sbutotalModel";
        internal const string SubtotalFields = "__subtotalFields";
        internal const string GroupFields = "__groupFields";
        internal const string SubtotalCancel = "__cancel";
        internal const string cHiddenStr = "****";
    }
}
