/*
 * Serializable holder of a grid's condition settings. BaseConditions and CollectionColumns are
 * built on first read by copying each element of GridColumn and GridCollection. Those arrays must
 * therefore be set before that first read, and changes made to them afterwards are not seen.
 * TwoDShow is true for any TransverseSummaryField other than one fixed marker string, including
 * null.
 */
using System;
using System.Web;
using Galbenia.Web.Script;


namespace Galbenia.Web.UI.Collection {
    [Serializable]
    public class ConditionParam {


        private IHashObjectList baseConditions;
        private IHashObjectList collectionColumns;


        /// <summary>
        ///     gridId的名字，用于区分唯一哪个表格
        /// </summary>
        public string GridId { get; set; }

        /// <summary>
        /// Each element of GridColumn must be a HashObject or the foreach cast throws
        /// InvalidCastException. A null GridColumn makes the foreach throw NullReferenceException.
        /// </summary>
        public IHashObjectList BaseConditions {
            get {
                if (this.baseConditions == null) {
                    this.baseConditions = new HashObjectList();

                    foreach (HashObject columns in GridColumn) {
                        this.baseConditions.Add(columns);
                    }
                }
                return this.baseConditions;
            }
        }

        /// <summary>
        /// Same rules as BaseConditions, applied to GridCollection.
        /// </summary>
        public IHashObjectList CollectionColumns {
            get {
                if (this.collectionColumns == null) {
                    this.collectionColumns = new HashObjectList();
                    foreach (HashObject collectionCoumns in GridCollection) {
                        this.collectionColumns.Add(collectionCoumns);
                    }
                }
                return this.collectionColumns;
            }
        }

        /// <summary>
        /// 该属性用户给baseConditions赋值
        /// </summary>
        public object[] GridColumn { internal get; set; }
        /// <summary>
        /// 该属性用于给collectionColumns赋值
        /// </summary>
        public object[] GridCollection { internal get; set; }

        /// <summary>
        ///     是否进行平均值汇总
        /// </summary>
        public bool Avr { get; set; }

        //表示纵向汇总字段
        public string TransverseSummaryField { get; set; }
        //是否显示,如果为true，则显示纵向汇总字段
        public bool TwoDShow { get { return TransverseSummaryField != "不竖列显示"; } }

        /// <summary>
        ///     该对象将作为TreeConditon的参数
        /// </summary>
        public IHashObject QueryParams { get; set; }
    }
}
