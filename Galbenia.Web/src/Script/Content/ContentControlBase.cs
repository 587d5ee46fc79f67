/*
 * Puts content controls under the Sys.Content.Controls client namespace. After the base script
 * setup, it registers the shared content script with the page.
 */
namespace Galbenia.Web.Script.Content
{
    using Galbenia.Web.Script.UI;

    /// <summary>
    /// 表示以输出 JS 脚本的方式来创建 UI 的中间类。
    /// </summary>
    public class ContentControlBase : WebControl
    {
        /// <summary>
        /// Relative path of the script resource that InitScript registers with the page.
        /// </summary>
        internal const string ContentJs = "js/content.js";

        protected override string GetScriptNamespace()
        {
            return "Sys.Content.Controls";
        }

        protected override void InitScript()
        {
            base.InitScript();
            Page.RegisterGalbeniaScriptResourceInclude(ContentJs);
        }
    }
}
