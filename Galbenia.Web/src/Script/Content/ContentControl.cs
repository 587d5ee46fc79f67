/*
 * Adds a settable CSS class name to the script-rendering content control base; nothing else is
 * stored here.
 */
namespace Galbenia.Web.Script.Content
{
    using Galbenia.Web.Script.UI;

    /// <summary>
    /// 所有UI控件类的基类。
    /// </summary>
    public class ContentControl : ContentControlBase
    {
        private string cssClass;

        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }
    }
}
