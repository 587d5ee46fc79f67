/*
 * A drop-down edit control that shows a list of check boxes on the client. It registers the client
 * type name "DropDownCheckBoxList", includes js/controlsEx.js, and passes its layout, style and
 * selection settings plus a "changed" event handler to the client script.
 */
using System.Web.UI;
namespace Galbenia.Web.Script.UI
{
    public class DropDownCheckBoxList : DropDownEditBase
    {
        private LayoutDirection _direction;
        private string _columnSplit;
        private string _spanCssStyle;
        private bool _hasWidth;
        private bool _selectedAll;
        private string _onChanged;

        /// <summary>
        /// 排列方式
        /// </summary>
        public LayoutDirection LayoutDirection
        {
            get { return _direction; }
            set { _direction = value; }
        }
        /// <summary>
        /// 列分割符
        /// </summary>
        public string ColumnSplit
        {
            get { return _columnSplit; }
            set { _columnSplit = value; }
        }

        /// <summary>
        /// CSS样式
        /// </summary>
        public string ItemCssStyle
        {
            // Exposed as ItemCssStyle and sent to the client as "itemCssStyle".
            get { return _spanCssStyle; }
            set { _spanCssStyle = value; }
        }
        /// <summary>
        /// 是否带宽度
        /// </summary>
        public bool HasWidth
        {
            get { return _hasWidth; }
            set { _hasWidth = value; }
        }
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool SelectedAll
        {
            get { return _selectedAll; }
            set { _selectedAll = value; }
        }

        public string OnChanged
        {
            get { return _onChanged; }
            set { _onChanged = value; }
        }
        protected override string GetScriptTypeName()
        {
            return "DropDownCheckBoxList";
        }
        protected override void InitScript()
        {
            // The base script setup runs first. The script include is then registered before this
            // control's own properties and event are added.
            base.InitScript();
            
            this.Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
            AddScriptProperty("itemCssStyle",ItemCssStyle);
            AddScriptProperty("hasWidth",HasWidth);
            // The third arguments (false, LayoutDirection.Horz, 2) are passed along with each
            // value for selectedAll, layoutDirection and columnSplit.
            AddScriptProperty("selectedAll", SelectedAll,false);
            AddScriptProperty("layoutDirection", this.LayoutDirection, LayoutDirection.Horz);
            AddScriptProperty("columnSplit", ColumnSplit, 2);
            // The OnChanged text is attached as the client "changed" event.
            AddScriptEvent("changed", OnChanged);
        }       
    }
}
