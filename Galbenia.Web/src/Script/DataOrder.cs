using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据列排序信息
    /// </summary>
    [Serializable]
    public sealed class DataOrder
    {
        /// <summary>
        /// Both fields are readonly, so an order is fixed once built; to change direction, create a
        /// new instance.
        /// </summary>
        private readonly string dataField;
        private readonly bool ascending;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dataField"></param>
        /// <param name="ascending"></param>
        public DataOrder(string dataField, bool ascending)
        {
            this.dataField = dataField;
            this.ascending = ascending;
        }

        /// <summary>
        /// 数据字段
        /// </summary>
        public string DataField
        {
            get { return dataField; }
        }
        /// <summary>
        /// 是否升序
        /// </summary>
        public bool Ascending
        {
            get { return ascending; }
        }
    }
}
