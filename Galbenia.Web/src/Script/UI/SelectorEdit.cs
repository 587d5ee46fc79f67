/*
 * A button edit whose client script receives the selector page URL and a handler for the selected
 * event, both set up in InitScript after the base properties.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 选择框：点击按钮时打开选择页（SelectorPage），选中后回填；OnSelected 在选中后触发。
    /// </summary>
    public class SelectorEdit : ButtonEdit
    {
        private string selectorPage;
        private string onSelected;

        protected override string GetScriptTypeName()
        {
            return "SelectorEdit";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Null or empty gives a null property. Other values go through ConvertUrl, so a "~/"
            // page becomes a site URL.
            AddScriptProperty("selectorPage", string.IsNullOrEmpty(selectorPage) ? null : context.ConvertUrl(selectorPage));
            AddScriptEvent("selected", onSelected);
        }

        /// <summary>选择页地址（可用 ~/ 开头）</summary>
        public string SelectorPage
        {
            get { return selectorPage; }
            set { selectorPage = value; }
        }

        public string OnSelected
        {
            get { return onSelected; }
            set { onSelected = value; }
        }
    }
}
