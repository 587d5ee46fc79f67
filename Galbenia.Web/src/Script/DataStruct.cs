/*
 * Holds a tag's attribute values for grid and list view rendering and derives layout numbers, such
 * as page size, from them. BaseStruct keeps each attribute in a ValueMap. A value is stored either
 * as a literal or, when the assigned text starts with '$', as the name of a script context value
 * that is looked up on read. Get converts the result to the requested type. GridStruct sizes pages
 * from a saved config, its height or a PagerPageSize attribute. ListViewStruct sizes pages from
 * item width and available width, and its Init must run first.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    internal class BaseStruct
    {
        internal Dictionary<string, ValueMap> dic = new Dictionary<string, ValueMap>();
        private string id;
        public ScriptContext Context;

        public PageTag Page { get; internal set; }

        /// <summary>
        /// Writing "${Orders}" stores the context name Orders, and any other value is kept as a
        /// literal. A literal set earlier keeps precedence over a later context name, because Get
        /// checks HasSetValue first.
        /// </summary>
        public object this[string field] {
            set {
                ValueMap existValueMap;
                if (!dic.TryGetValue(field, out existValueMap)) {
                    existValueMap = new ValueMap();
                    dic.Add(field, existValueMap);
                }
                if (value.ToString().Trim().StartsWith("$")) {
                    existValueMap.ContextName = value.ToString().Trim(new char[] { '$' }).TrimStart(new char[] { '{' }).TrimEnd(new char[] { '}' }).Trim();
                } else {
                    existValueMap.SetValue = value;
                }
            }
        }

        public string GetContextName(string field)
        {
            ValueMap valueMap;
            if (!dic.TryGetValue(field, out valueMap)) return "";

            return valueMap.ContextName;
        }


        /// <summary>
        /// Resolution order is an explicit literal, then the named context value, then the map's
        /// DefaultValue when its runtime type is exactly T, and finally defaultValue. An unknown
        /// field returns defaultValue at once.
        /// </summary>
        public T Get<T>(string field, T defaultValue = default(T))
        {
            ValueMap valueMap;
            if (!dic.TryGetValue(field, out valueMap)) {
                return defaultValue;
            }

            if (valueMap.HasSetValue) {
                return GetValue<T>(valueMap.SetValue);
            }

            if (!string.IsNullOrEmpty(valueMap.ContextName)) {
                return GetValue<T>(Context[valueMap.ContextName]);
            }

            if (valueMap.DefaultValue!=null && valueMap.DefaultValue.GetType() == typeof(T)) {
                return GetValue<T>(valueMap.DefaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// Enums are parsed from the value's text, so both names and numeric strings work; other
        /// types go through Convert.ChangeType.
        /// </summary>
        private T GetValue<T>(object value)
        {
            var valueType = typeof(T);
            if (valueType.IsEnum) {
                return (T)Enum.Parse(valueType, value.ToString());
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public PagerPosition Pager
        {
            get {
                return Get<PagerPosition>("Pager", PagerPosition.None);
            }
        }

        public string DataSourceName
        {
            get {
                return GetContextName("DataSource");
            }
        }

        /// <summary>
        /// Prefers the ID attribute, else the DataField with dots turned into underscores, so
        /// "Order.Name" becomes "Order_Name".
        /// </summary>
        private string GetID()
        {
            var id = Get<string>("ID", "");
            var dataField = Get<string>("DataField", "");
            return (!string.IsNullOrEmpty(id)) ? id : ((dataField != null) ? dataField.Replace('.', '_') : null);
        }

        /// <summary>
        /// Computed once and cached. If neither ID nor DataField gives a name, the page supplies
        /// one built from "grid".
        /// </summary>
        public string ID
        {
            get {
                if (!string.IsNullOrEmpty(id)) return id;
                id = GetID();
                if (string.IsNullOrEmpty(id)) {
                    var name = "Grid";
                    id = this.Page.GetControlID(name.Substring(0, 1).ToLower() + name.Substring(1));
                }
                return id;
            }
        }

        public virtual int PageSize
        {
            get { return 0; }
        }
    }

    internal class GridStruct : BaseStruct
    {
        /// <summary>
        /// If resizing is on but ShowScrollBar is false, resizing is switched off. The second read
        /// sees that write, so ShowHScrollBar is forced on only when resizing is still on.
        /// </summary>
        public void Init()
        {
            var allowResize = this.Get<bool>("AllowResize", Settings.GridDefaultAllowResize);
            if (allowResize) {
                if (!this.Get<bool>("ShowScrollBar", true)) {
                    this["AllowResize"] = false;
                }
                if (this.Get<bool>("AllowResize", Settings.GridDefaultAllowResize)) {
                    this["ShowHScrollBar"] = true;
                }
            }
        }

        public new PagerPosition Pager
        {
            get {
                return Get<PagerPosition>("Pager", PagerPosition.None);
            }
        }

        /// <summary>
        /// A positive saved page size wins, but configData is only loaded by GetGridConfigData.
        /// Otherwise, with auto sizing and a positive Height, rows fit the body: Height 300 with no
        /// scroll bar or footer gives 300 - 20 - 1 - 17 = 262, and a row height of 26 gives (262 +
        /// 1) / 26 = 10 rows. Counts below 2 become 2. Failing both, PagerPageSize is used, default
        /// 10.
        /// </summary>
        public override int PageSize
        {
            get {
                if (configData != null && configData.PageSize > 0) {
                    return configData.PageSize;
                }

                if (this.Get<bool>("AutoPagerPageSize", false) || this.Get<bool>("AutoDefaultRowCount", false)) {
                    var height = this.Get<int>("Height", 0);
                    if (height > 0) {
                        var bodyHeight = height - NonBodyHeight - 1 - cHScrollBarHeight;
                        var rowCount = (bodyHeight + 1) / this.defaultRowHeight;
                        return rowCount > 1 ? rowCount : 2;
                    }
                }
                return Get<int>("PagerPageSize", 10);
            }
        }

        private int NonBodyHeight
        {
            get {
                return cDefaultGridHeaderHeight +
                    (this.Get<bool>("ShowHScrollBar", false) ? cHScrollBarHeight : 0) +
                    (this.Get<bool>("ShowFooter", false) ? cFooterHeight : 0);
            }
        }

        /// <summary>
        /// Loads the config once under the key GUID + "_" + ConfigID and caches it; returns null
        /// when SaveConfig is false.
        /// </summary>
        public GridConfigData GetGridConfigData()
        {
            bool saveConfig = this.Get<bool>("SaveConfig", true);
            if (saveConfig) {
                if (configData == null) {
                    configData = GridConfig.LoadData(GUID + "_" + Get<int>("ConfigID", 0));
                }
                return configData;
            }
            return null;
        }

        private string guid;
        /// <summary>
        /// Page.InternalID and ID joined by an underscore, computed on first use.
        /// </summary>
        public string GUID
        {
            get {
                if (guid == null) {
                    guid = Page.InternalID + "_" + this.ID;
                }
                return guid;
            }
        }

        const int cDefaultGridHeaderHeight = 20;
        const int cHScrollBarHeight = 17;
        const int cFooterHeight = 21;
        GridConfigData configData;

        int defaultRowHeight = Settings.GridDefaultRowHeight;
    }


    internal class ListViewStruct : BaseStruct
    {
        /// <summary>
        /// Leaves pageSize at 10 when the row count or item width is 0 or no width is known. Width
        /// comes from the Width attribute, else from the client width held in the context, and an
        /// unparsable value counts as 0. With itemMargin at -1 the divisor is just itemWidth: 2
        /// rows, width 1000 and item width 200 give 2 * (1000 / 200) = 10.
        /// </summary>
        public void Init()
        {
            defaultRowCount = this.Get<int>("DefaultRowCount", defaultRowCount);

            itemWidth = this.Get<int>("ItemWidth", itemWidth);

            if (defaultRowCount == 0 || itemWidth == 0) return;

            var pageWidth = this.Get<int>("Width", 0);
            if (pageWidth == 0) {
                int.TryParse(Context[Settings.ClientWidthContextName].ToString(), out pageWidth);
            }

            if (pageWidth == 0) return;
            pageSize = defaultRowCount * (pageWidth / (itemWidth + this.itemMargin + 1));
        }

        public override int PageSize
        {
            get { return pageSize; }
        }

        private int itemWidth = 200;
        private int itemMargin = -1;
        private int defaultRowCount = 0;
        private int pageSize = 10;
    }
}
