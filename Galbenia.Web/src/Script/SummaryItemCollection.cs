/*
 * Collects summary items for data columns and turns them into a map for script. The public Add
 * overloads fill in defaults (no value, SummaryKind.Sum and no format string) and then reach the
 * private Add, which builds the SummaryItem, appends it and returns it. Data builds a fresh
 * dictionary on each read, keyed by display column or by data field.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 汇总项集合
    /// </summary>
    public sealed class SummaryItemCollection : List<SummaryItem>
    {
        /// <summary>
        /// Per-key payload of Data: the kind, value and format string of one summary item, held as
        /// public fields.
        /// </summary>
        public class _ScriptSummaryItem
        {
            /// <summary>
            /// ctor
            /// </summary>
            public _ScriptSummaryItem(SummaryKind summaryKind, object value, string formatString)
            {
                this.summaryKind = summaryKind;
                this.value = value;
                this.formatString = formatString;
            }

            public SummaryKind summaryKind;
            public object value;
            public string formatString;
        }

        /// <summary>
        /// 添加汇总项
        /// </summary>
        /// <param name="dataField">数据列字段</param>
        public SummaryItem Add(string dataField)
        {
            return Add(dataField, null);
        }

        /// <summary>
        /// 添加汇总项
        /// </summary>
        /// <param name="dataField">数据列字段</param>
        /// <param name="value">值</param>
        public SummaryItem Add(string dataField, object value)
        {
            return Add(dataField, value, SummaryKind.Sum);
        }

        /// <summary>
        /// 添加汇总项
        /// </summary>
        /// <param name="dataField">数据列字段</param>
        /// <param name="summaryKind">汇总方式</param>
        public SummaryItem Add(string dataField, SummaryKind summaryKind)
        {
            return Add(dataField, null, summaryKind);
        }

        /// <summary>
        /// 添加汇总项
        /// </summary>
        /// <param name="dataField">数据列字段</param>
        /// <param name="value">值</param>
        /// <param name="summaryKind">汇总方式</param>
        public SummaryItem Add(string dataField, object value, SummaryKind summaryKind)
        {
            return Add(dataField, value, summaryKind, null);
        }

        /// <summary>
        /// Only this private overload can pass a format string; every public Add passes null.
        /// </summary>
        private SummaryItem Add(string dataField, object value, SummaryKind summaryKind, string formatString)
        {
            SummaryItem item = new SummaryItem(dataField, summaryKind, value, formatString);
            base.Add(item);
            return item;
        }

        internal object Data
        {
            get
            {
                Dictionary<string, _ScriptSummaryItem> map = new Dictionary<string, _ScriptSummaryItem>();
                string key;
                foreach (SummaryItem item in this)
                {
                    key = item.DisplayColumn;
                    // An item with no DisplayColumn is keyed by its DataField instead.
                    if (string.IsNullOrEmpty(key)) key = item.DataField;
                    // Later items overwrite earlier ones with the same key, so two items on
                    // "Amount" leave only the last one in the map.
                    map[key] = new _ScriptSummaryItem(item.SummaryKind, item.Value, item.FormatString);
                }
                return map;
            }
        }
    }
}
