/*
 * Declares two marker attributes with no members, one for fields and one for classes, and
 * SummaryItem, a mutable holder for one summary value. SummaryItem carries the data field it
 * totals, its SummaryKind, the computed value, an output format and the name of the display
 * column.
 */
using System;
using System.Web.UI;
using Galbenia.Expressions;
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 标记字段需要序列化
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NeedSerializedAttribute : Attribute
    {
        public NeedSerializedAttribute()
        {
        }
    }

    /// <summary>
    /// 指定延时查询，也就是说，在页面创建本对象时并不会执行查询，对象将标记为 IsDelayQuery 属性为 true 。
    /// 此时，页面创建完成和 Render 之前将会被分析树引擎调用，然后本对象调用 DoQuery 执行真正的查询。由此达到延时查询的目的。
    /// 另外，这里使用延时查询的目的还有如下考虑：
    /// 有的情况下，我们的查询不需要显示到页面中，而是只输出表格，比如导出Excel时，也无需执行查询，因此对性能有一定的提高。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DelayQueryAttribute : Attribute
    {
        public DelayQueryAttribute()
        {
        }
    }
    /// <summary>
    /// 合计项信息
    /// </summary>
    public sealed class SummaryItem
    {
        private string dataField;
        private SummaryKind summaryKind;
        private object value;
        private string formatString;
        private string displayColumn;

        /// <summary>
        /// DisplayColumn is not a constructor argument and stays null until assigned. Every
        /// argument, null included, is stored as given.
        /// </summary>
        public SummaryItem(string dataField, SummaryKind summaryKind, object value, string formatString)
        {
            this.dataField = dataField;
            this.summaryKind = summaryKind;
            this.value = value;
            this.formatString = formatString;
        }
        /// <summary>
        /// 合计的列的数据字段
        /// </summary>
        public string DataField
        {
            get { return dataField; }
            set {dataField = value;}
        }

        /// <summary>
        /// 合计类型
        /// </summary>
        public SummaryKind SummaryKind
        {
            // Read-only: the kind is fixed at construction, while every other property can still
            // change.
            get { return summaryKind; }
        }

        /// <summary>
        /// 合计值
        /// </summary>
        public object Value
        {
            // Held as an untyped object; nothing here checks it against SummaryKind or
            // FormatString.
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 指定合计值的输出格式
        /// </summary>
        public string FormatString
        {
            get { return formatString; }
            set { formatString = value; }
        }
        /// <summary>
        /// 当前合计值所对应的显示列，用来和GridView做绑定。
        /// </summary>
        public string DisplayColumn
        {
            get { return this.displayColumn; }
            set { this.displayColumn = value; }
        }
    }
}
