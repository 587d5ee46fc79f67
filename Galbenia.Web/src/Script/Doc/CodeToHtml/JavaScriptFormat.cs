/*
 * Supplies its base class CLikeFormat with a space-separated list of JavaScript keywords.
 */
namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>格式化 JavaScript 代码文本</summary>
    internal class JavaScriptFormat : CLikeFormat {
        protected override string Keywords {
            get { return
"var function return if else for in while do break continue switch case default "+
"new delete typeof instanceof this null undefined true false try catch finally throw void with"; }
        }
    }
}
