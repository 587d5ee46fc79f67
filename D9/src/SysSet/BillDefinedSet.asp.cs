/*
 * Serves the page for custom bill fields. Initialize builds a fixed bill-type tree from an
 * in-memory table, plus three field sources that differ only in definedtype 0, 1 and 2; each
 * source selects rows by billtype and its own definedtype. saveData writes edited field
 * definitions through BillDefinedSetDAL inside one Task opened on the session connection.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.SysSet;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;

namespace D9.SysSet
{
    [NeedLogin]
    public class BillDefinedSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //单据树结构
            Context["dataTableTree"] = new DbTreeDataSource(GetData(), "name", "id", "parentId", 0);
            //业务类单据自定义设置
            Context["billdefinedata"] = new BillDefineSetSource(0);
            //报表类单据自定义设置
            Context["billdefinedata1"] = new BillDefineSetSource(1);
            //记录主窗口
            Context["billdefinedata2"] = new BillDefineSetSource(2);
        }
        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public IResultData saveData(List<BillDefinedSetModel> BillDefinedSetList)
        {
            // The container's result object is overwritten by the DAL result, and the Task is
            // disposed right after the save.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                resultData = new BillDefinedSetDAL(task).SaveData(BillDefinedSetList);
            }
            return resultData;
        }
        /// <summary>
        /// Builds the tree as rows of id, parentId, name and billtype. Root 1 has parent 0, the
        /// four groups 2–5 hang under it, and each leaf ID is its group ID times ten plus a
        /// position, such as 21 under 2 or 49 under 4.
        /// </summary>
        private static DataTable GetData()
        {
            DataTable table = new DataTable();
            DataColumn col = null;

            col = new DataColumn();
            col.ColumnName = "id";
            col.DataType = typeof(int);
            table.Columns.Add(col);

            col = new DataColumn();
            col.ColumnName = "parentId";
            col.DataType = typeof(int);
            table.Columns.Add(col);

            col = new DataColumn();
            col.ColumnName = "name";
            table.Columns.Add(col);

            // billtype is given no DataType, so it is a string column. The bill codes are stored
            // as text, and the root and group rows carry 0.
            col = new DataColumn();
            col.ColumnName = "billtype";
            table.Columns.Add(col);

            // Root row; its parent 0 matches the root value that Initialize passes to
            // DbTreeDataSource.
            table.Rows.Add(new object[] { 1, 0, "单据类型", 0 });

            table.Rows.Add(new object[] { 2, 1, "销售类单据", 0 });

            table.Rows.Add(new object[] { 21, 2, "销售订单", 200 });
            table.Rows.Add(new object[] { 22, 2, "销售出库单", 201 });
            table.Rows.Add(new object[] { 23, 2, "销售退货单", 202 });

            table.Rows.Add(new object[] { 3, 1, "采购类单据", 0 });

            table.Rows.Add(new object[] { 31, 3, "采购订单", 100 });
            table.Rows.Add(new object[] { 32, 3, "采购入库单", 101 });
            table.Rows.Add(new object[] { 33, 3, "采购退货单", 102 });


            table.Rows.Add(new object[] { 4, 1, "仓储类单据", 0 });

            // Leaf IDs follow row order rather than bill codes: 44 carries 302 and 45 carries 310.
            table.Rows.Add(new object[] { 41, 4, "同价调拨单", 301 });
            table.Rows.Add(new object[] { 42, 4, "其他入库单", 303 });
            table.Rows.Add(new object[] { 43, 4, "其他出库单", 304 });
            table.Rows.Add(new object[] { 44, 4, "调价单", 302 });
            table.Rows.Add(new object[] { 45, 4, "生产拆装单", 310 });
            table.Rows.Add(new object[] { 46, 4, "报损单", 305 });
            table.Rows.Add(new object[] { 47, 4, "报溢单", 306 });
            table.Rows.Add(new object[] { 48, 4, "盘点单", 307 });
            table.Rows.Add(new object[] { 49, 4, "变价调拨单", 309 });

            table.Rows.Add(new object[] { 5, 1, "财务类单据", 0 });

            table.Rows.Add(new object[] { 51, 5, "收款单", 402 });
            table.Rows.Add(new object[] { 52, 5, "付款单", 401 });
            table.Rows.Add(new object[] { 53, 5, "现金费用单", 403 });
            table.Rows.Add(new object[] { 54, 5, "一般费用单", 404 });
            table.Rows.Add(new object[] { 55, 5, "其他收入单", 405 });
            table.Rows.Add(new object[] { 56, 5, "转款单", 406 });

            return table;
        }
    }

    /// <summary>
    /// drawsheet抽屉表数据源。
    /// </summary>
    [Serializable]
    public class BillDefineSetSource : DbPagerDataSource
    {
        /// <summary>
        /// definedtype is stored in queryParams, where DoQuery reads it back for every query.
        /// </summary>
        public BillDefineSetSource(int definedtype)
            : base(SessionManager.ConnectionString)
        {
            this.queryParams.Add("definedtype", definedtype);
        }

        /// <summary>
        /// 处理查询。
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper)
        {
            // billtype falls back to 200 and definedtype to 0 when absent, so a source with
            // neither set returns the fields of bill 200 with definedtype 0.
            int billtype = this.queryParams.GetValue<int>("billtype", 200);
            int DefinedType = this.queryParams.GetValue<int>("definedtype", 0);
            // REPLACE turns each line feed in dropdownitems into ※, so a multi-line item list
            // comes back on one line. Both filters are bound as parameters, not pasted into the
            // SQL.
            string sql = "SELECT BillType,DefinedType,DefinedName,DisplayName,IsShow,IsRequired,DataType,REPLACE(dropdownitems,char(10),'※') DropDownItems FROM dbo.SS_BillDefinedSet\r\nWHERE BillType=@billtype AND DefinedType=@DefinedType";

            dbHelper.AddParameter("@billtype", billtype);
            dbHelper.AddParameter("@DefinedType", DefinedType);
            return dbHelper.ExecuteSQL(sql);
        }
    }
}
