/*
 * Holds the data field and caption pairs that HExpandCheckBoxColumn turns into checkbox columns,
 * in list order.
 */
namespace Galbenia.Web.Script.Content
{
    using System.Collections.Generic;
    using Galbenia.Web.Script.UI;

    public class HExpandColumnItem
    {
        private string dataField;
        private string caption;

        public HExpandColumnItem(string dataField, string caption)
        {
            this.dataField = dataField;
            this.caption = caption;
        }

        public string DataField
        {
            get { return dataField; }
            set { dataField = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
    }

    public class HExpandColumnItemCollection : List<HExpandColumnItem>
    {
        /// <summary>
        /// Builds an item from the two strings, appends it and returns it so the caller can adjust
        /// it further.
        /// </summary>
        public HExpandColumnItem Add(string dataField, string caption)
        {
            HExpandColumnItem column = new HExpandColumnItem(dataField, caption);
            base.Add(column);
            return column;
        }
    }
}
