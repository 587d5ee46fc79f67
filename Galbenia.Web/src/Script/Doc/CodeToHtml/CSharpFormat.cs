/*
 * Supplies the C# keyword list and the preprocessor-directive list for the C-like formatter, each
 * as one space-separated string.
 */
namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>格式化 CSharp 代码文本</summary>
    internal class CSharpFormat : CLikeFormat {
        /// <summary>关键字</summary>
        protected override string Keywords {
            // The trailing space in each piece keeps the last word of one piece from merging with
            // the first word of the next when they are concatenated.
            get { return
"abstract as base bool break byte case catch char checked "+
"class const continue decimal default delegate do double else enum event "+
"explicit extern false finally fixed float for foreach goto if implicit in "+
"int interface internal is lock long namespace new null "+
"object operator out override partial params private protected public readonly "+
"ref return sbyte sealed short sizeof stackalloc static string struct switch "+
"this throw true try typeof uint ulong unchecked unsafe ushort using value "+
"virtual void volatile where while yield"; }
        }
        protected override string Preprocessors {
            // Each directive keeps its leading # in the list.
            get { return "#if #else #elif #endif #define #undef #warning #error #line #region #endregion #pragma"; }
        }
    }
}
