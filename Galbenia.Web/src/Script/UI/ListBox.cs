/*
 * Turns the selectable list into a list box script object with single or multiple selection. It
 * uses its own 19-pixel rows and takes 4 pixels off each size whether or not a border is shown.
 * Besides the base properties, it sends the selected index, selection field, image field,
 * multi-select flag and double-click handler to the script.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 下拉框控件 
    /// </summary>
    [ChildType(typeof(ListItem), TypeName = "ListItem")]
    public class ListBox : CustomSelectableList
    {
        private const string cListBox = "ListBox";
        private int selectedIndex = -1;
        private string selectedField;
        private string onDblClick;
        private bool multiSelect;
        private string itemImgField;
        
        protected override string GetScriptTypeName()
        {
            return cListBox;
        }

        protected override string GetCssClass()
        {
            return "ListBox ScrollBar";
        }

        protected override int AdjustWidth(int width)
        {
            // Four pixels come off regardless of ShowBorder; e.g. a width of 200 becomes 196.
            return width - 4;
        }

        protected override int AdjustHeight(int height)
        {
            return height - 4;
        }

        protected override int CalcHeight(int itemCount)
        {
            // There is no border allowance here; e.g. Rows 5 gives a height of 95.
            return itemCount * 19;
        }

        protected override void InitScript()
        {
            base.InitScript();
            // -1 means no selection and is passed as the default value, as false is for
            // multiSelect.
            AddScriptProperty("selectedIndex", selectedIndex, -1);
            AddScriptProperty("selectedField", selectedField);
            AddScriptProperty("itemImgField", ItemImgField);
            AddScriptProperty("multiSelect", multiSelect, false);
            AddScriptEvent("dblClick", onDblClick);
        }
       /// <summary>
        /// 指定是否多选
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }

        /// <summary>
        /// 选中状态字段名
        /// </summary>
        public string SelectedField
        {
            get
            {
                return selectedField;
            }
            set
            {
                selectedField = value;
            }
        }

        /// <summary>
        /// 选中的项序号
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
            }
        }

        /// <summary>
        /// 选项图片的字段名，配合无边框的横向列表实现分页用
        /// </summary>
        public string ItemImgField
        {
            get => itemImgField;
            set => itemImgField = value;
        }

        /// <summary>
        /// 双击事件
        /// </summary>
        public string OnDblClick
        {
            get
            {
                return onDblClick;
            }
            set
            {
                onDblClick = value;
            }
        }
    }
}
