/*
 * A button column whose client script gets the selector page URL and a selected event handler,
 * both set up in InitScript after the base properties.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 选择列：编辑时带按钮，点击打开选择页（SelectorPage），选中后回填本行。
    /// </summary>
    public class SelectorColumn : ButtonColumn
    {
        private string selectorPage;
        private string onSelected;

        protected override string GetScriptTypeName()
        {
            return "SelectorColumn";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // An empty or null page gives a null property. Any other value goes through
            // ConvertUrl, so a "~/" address becomes a site URL.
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
