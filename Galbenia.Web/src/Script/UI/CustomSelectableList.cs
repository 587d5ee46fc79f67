/*
 * Renders a list control as a div and hands its items, field names, selection and layout options
 * to a client-side script object. The items come either from DataSource or from the Items
 * collection merged with the ListItems string, and that merged array is built once and cached.
 * InitScript chooses the item source and may fill in DataValueField and DataTextField. EndRender
 * sizes the div: when no height is set, it derives one from Rows or the item count through
 * CalcHeight, which subclasses override with their own row height.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 用户自定义列表控件
    /// </summary>
    public class CustomSelectableList : CustomEdit, ITagWithListItems
    {        
        private ListItemCollection items = new ListItemCollection();
        /// <summary>
        /// Maximum visible rows; when positive, it drives the computed height and turns on
        /// scrolling even if more items exist.
        /// </summary>
        private int rows;

        // Calculate once and store
        private object[] scriptItems;

        /// <summary>
        /// When set, this takes precedence over Items and ListItems, both for the item count and
        /// for the items sent to the script.
        /// </summary>
        private object dataSource;
        private string dataValueField;
        private string dataTextField;
        private object value;
        private string listItems;
        private string itemCssStyle;
        private string _enabledField;
        private LayoutDirection layoutDirection = LayoutDirection.Vert;

        private bool showBorder = true;
        /// <summary>
        /// Values above 1 split a horizontal layout into columns; InitScript throws if a split is
        /// combined with vertical layout, and values of 1 or less are ignored.
        /// </summary>
        private int columnSplit = 1;
        private bool wordWrap = true;

        protected override int AdjustWidth(int width)
        {
            // Two pixels are taken off for the border when it is shown; e.g. a width of 200
            // becomes 198.
            return width - (showBorder ? 2 : 0);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            InvokeBody(writer);

            // Setting any of these causes scrollbars, so reset.
            if (Style.Height > 0 || rows > 0)
                Style.Overflow = "auto";

            // Will result in scrollbars that are too long because the 
            // item height and border pixel width are not considered.
            // Also causes problems if the content later changes.
            if (Style.Height == 0)
            {
                // A positive Rows wins over the real item count. Otherwise every item is counted,
                // and a data source that is not an ICollection counts as zero, which leaves the
                // height unset.
                int itemCount = (rows > 0) ? rows : ItemCount;
                if (itemCount > 0)
                {
                    int height;
                    if (layoutDirection == LayoutDirection.Vert)
                        height = CalcHeight(itemCount);
                    else
                    {
                        // In horizontal layout the items flow across and wrap into rows of
                        // columnSplit. E.g. 7 items with columnSplit 3 give ceil(7/3) = 3 rows, so
                        // CalcHeight(3) = 58 with a border. Without a split, or with fewer items
                        // than columns, everything sits on one 21-pixel line.
                        if (columnSplit > 1 && itemCount >= columnSplit)
                        {
                            height = CalcHeight((int)Math.Ceiling(itemCount * 1.0 / columnSplit));
                        }
                        else
                        {
                            height = 21;
                        }
                    }
                    // The result is written back to Style, so a later render sees a non-zero
                    // height and keeps this value instead of recomputing it.
                    Style.Height = height;
                }
            }
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        protected virtual int CalcHeight(int itemCount)
        {
            // Twenty pixels per row, minus two when a border is shown; e.g. 5 rows give 98 with a
            // border and 100 without.
            return itemCount * 20 - 2 * (showBorder ? 1 : 0);
        }
        
        private object[] ScriptItems
        {
            get
            {
                // Built on first use from both Items and ListItems and reused afterwards, so
                // changes made to either after this point are not reflected.
                if (scriptItems == null)
                    scriptItems = ListItemCollection.GetScriptItems(items, listItems);
                return scriptItems;
            }
        }
        
        private int ItemCount
        {
           get
           {
                if (dataSource != null)
                    return dataSource is ICollection ? ((ICollection)dataSource).Count : 0;
                else
                    return ScriptItems.Length;
           }
        }

        protected override void InitScript()
        {
            base.InitScript();
            Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");

            // ConvertDataSource receives the field names by ref and may replace them, so the names
            // sent below match what the data source actually uses.
            if (dataSource != null)
                AddScriptProperty("items", ListItemCollection.ConvertDataSource(dataSource, ref dataValueField, ref dataTextField));
            else
            {
                object[] items = ScriptItems;
                if (items.Length > 0)
                {
                    // Items taken from Items or ListItems always use the value and text keys,
                    // which override any field names the caller set.
                    dataValueField = "value";
                    dataTextField = "text";
                    AddScriptProperty("items", ScriptItems);
                }
            }
            AddScriptProperty("enabledField", _enabledField);
            AddScriptProperty("dataValueField", dataValueField);
            AddScriptProperty("dataTextField", dataTextField);
            AddScriptProperty("value", value);
            AddScriptProperty("layoutDirection", layoutDirection, LayoutDirection.Vert);
            // Column splitting is only passed on for horizontal layout. With vertical layout a
            // split throws a ScriptException saying that only left-to-right, then top-to-bottom
            // splits are supported.
            if (columnSplit > 1)
            {
                if (layoutDirection != LayoutDirection.Horz)
                    throw new ScriptException("暂时只支持先从左到右后从上到下的列拆分布局");
                // Tells the script whether a fixed width exists.
                if (Style.Width > 0)
                    AddScriptProperty("hasWidth", true, false);
                AddScriptProperty("columnSplit", columnSplit, 1);
            }
            AddScriptProperty("wordWrap", wordWrap, true);
            AddScriptProperty("itemCssStyle", itemCssStyle);
        }

        public ListItemCollection Items
        {
            get
            {
                return items;
            }
        }

        public string ListItems
        {
            get
            {
                return listItems;
            }
            set
            {
                listItems = value;
            }
        }

        public string EnabledField
        {
            get
            {
                return _enabledField;
            }
            set
            {
                _enabledField = value;
            }
        }

        public string ItemCssStyle
        {
            get
            {
                return itemCssStyle;
            }
            set
            {
                itemCssStyle = value;
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// 选中的值
        /// </summary>
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// 数据源的ID字段名
        /// </summary>
        public string DataValueField
        {
            get
            {
                return dataValueField;
            }
            set
            {
                dataValueField = value;
            }
        }

        /// <summary>
        /// 数据源的文字字段名
        /// </summary>
        public string DataTextField
        {
            get
            {
                return dataTextField;
            }
            set
            {
                dataTextField = value;
            }
        }

        public LayoutDirection LayoutDirection
        {
            get
            {
                return layoutDirection;
            }
            set
            {
                layoutDirection = value;
            }
        }
         
       public int Height
        {
            get
            {
                return Style.Height;
            }
            set
            {
                // The stored height already has the border allowance subtracted, so the getter
                // returns the reduced value: setting 100 with a border reads back 98. Subclasses
                // change the allowance by overriding AdjustHeight.
                Style.Height = AdjustHeight(value);
            }
        }

        protected virtual int AdjustHeight(int height)
        {
            return height - (showBorder ? 2 : 0);
        }

        /// <summary>
        /// 最大显示行数
        /// 如果指定，高度将会自动根据每行高度自动计算
        /// </summary>
        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }

        /// <summary>
        /// 是否显示边框，默认为true
        /// </summary>
        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                showBorder = value;
            }
        }

        /// <summary>
        /// 列拆分
        /// 当LayoutDirection设为Horz时允许将选项列表列拆分显示
        /// 默认为1，即没有列拆分
        /// 小于1或者当布局为纵向时将忽略该设置
        /// </summary>
        public int ColumnSplit
        {
            get
            {
                return columnSplit;
            }
            set
            {
                columnSplit = value;
            }
        }

        /// <summary>
        /// 指定是否显示换行，默认为true
        /// 设为false将不换行显示选项
        /// </summary>
        public bool WordWrap
        {
            get
            {
                return wordWrap;
            }
            set
            {
                wordWrap = value;
            }
        }
        
        protected string BorderCssClass
        {
            get
            {
                // Gives the class name Border when borders are shown and null otherwise.
                return showBorder ? "Border" : null;
            }
        }
    }
}
