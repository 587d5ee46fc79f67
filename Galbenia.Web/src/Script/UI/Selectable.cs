/*
 * Two list controls built on CustomSelectableList that differ in their client type, CSS class and
 * selection property. Each CSS class joins its type name with the base BorderCssClass, and
 * InitScript adds one selection property after the base ones: a field name for CheckBoxList and a
 * single index for RadioButtonList.
 */
using System.Web.UI;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    [ChildType(typeof(ListItem), TypeName = "ListItem")]
    public class CheckBoxList : CustomSelectableList
    {
        /// <summary>
        /// Used both as the CSS class and as the client script type name.
        /// </summary>
        private const string cCheckListBox = "CheckBoxList";

        private string selectedField;
        public string SelectedField
        {
            get { return selectedField; }
            set { selectedField = value; }
        }

        protected override string GetCssClass()
        {
            return HtmlUtils.JoinCssClass(cCheckListBox, base.BorderCssClass);
        }

        protected override string GetScriptTypeName()
        {
            return cCheckListBox;
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Names the field that holds each item's checked state on the client.
            AddScriptProperty("selectedField", selectedField);
        }
    }

    [ChildType(TypeName = "ListItem")]
    public class RadioButtonList : CustomSelectableList
    {
        private const string cRadioButtonList = "RadioButtonList";

        /// <summary>
        /// -1 means no item is selected.
        /// </summary>
        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        protected override string GetCssClass()
        {
            return HtmlUtils.JoinCssClass(cRadioButtonList, base.BorderCssClass);
        }

        protected override string GetScriptTypeName()
        {
            return cRadioButtonList;
        }

        protected override void InitScript()
        {
            base.InitScript();
            // -1 is passed together with the value, and it matches the field's initial value.
            AddScriptProperty("selectedIndex", selectedIndex, -1);
        }
    }
}
