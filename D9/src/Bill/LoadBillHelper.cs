/*
 * Supports the load step of bill pages. LoadBillParams carries the stored procedure name and an
 * OwnerLoadBilled event. LoadBilledEventArgs holds the result tables and the assembled bill data.
 * DatatTableToHash builds bill data from exactly two tables: the header's first row, plus the
 * second table as a detail list under GridDataField. Handlers attached to OwnerLoadBilled can
 * instead read dtArry and set BillData themselves.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.Common;

namespace D9.Bill
{
    /// <summary>
    /// 打开单据附加参数
    /// </summary>
    public class LoadBillParams
    {
        /// <summary>
        /// 存储过程名
        /// </summary>
        public string ProcedureName { get; set; }
        /// <summary>
        /// 是否自定义单据转换
        /// </summary>
        public bool IsCustomConvert { get; set; }
        //委托类型单据加载完时被触发
        public event LoadBillEventHandler OwnerLoadBilled;

        /// <summary>
        /// Raising the event is a no-op when no handler is attached.
        /// </summary>
        internal void OnLoadBilled(LoadBilledEventArgs e)
        {
            if (OwnerLoadBilled != null)
            {
                OwnerLoadBilled(e);
            }
        }

    }

    /// <summary>
    /// 页面加载单据完成后事件的委托类
    /// </summary>
    /// <param name="e"></param>
    public delegate void LoadBillEventHandler( LoadBilledEventArgs e);

    /// <summary>
    /// 页面加载单据完成后事件的事件参数
    /// </summary>
    public class LoadBilledEventArgs : EventArgs
    {
        public System.Data.DataTable[] dtArry;
        /// <summary>
        /// 单据数据源
        /// </summary>
        public DataTable[] TableSourcce { get; set; }

        /// <summary>
        /// 单据数据
        /// </summary>
        public IHashObject BillData { get; set; }

        /// <summary>
        /// 单据明细数据表字段名(默认：Details)
        /// </summary>
        public string GridDataField
        {
            get
            {
                return _dataField;
            }
            // A null or empty value is ignored, so the field keeps "Details" or the last non-empty
            // name set.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _dataField = value;
                }
            }
        }
        private string _dataField = "Details";

        public LoadBilledEventArgs()
        { 
        }

        public IHashObject DatatTableToHash(DataTable[] dtArry)
        {
            // The tables are stored even when they are rejected below, so handlers can still read
            // dtArry.
            this.dtArry = dtArry;
            //会有存储过程需求
            if (dtArry == null || dtArry.Length != 2)
            {
                return new HashObject();
            }
            IHashObject billData = DbHelper.DataTableFirstRowToObject(dtArry[0]);
            // An empty header table still yields a HashObject, which then gets the detail list.
            if (billData == null)
                billData = new HashObject();
            //组织明细列表
            billData[GridDataField] = DbHelper.DataTableToObjectList(dtArry[1]);
            return billData;
        }
    }
}
