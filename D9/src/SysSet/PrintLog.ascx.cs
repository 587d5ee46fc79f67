/*
 * Shows the print history of one bill. The page hands its parameters to OperationLogSource, which
 * reads SS_BillPrintLog rows for the given bill type and bill number, joined to the name of the
 * employee who printed.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;


namespace D9.SysSet
{
    public class PrintLog : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            ///查询报表
            this.Context["logDataSource"] = new OperationLogSource(this.pageParams);
        }
    }


    /// <summary>
    /// 数据源
    /// </summary>
    [Serializable]
    public class OperationLogSource : SpPagerDataSource
    {
        DataTable table;

        public OperationLogSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            // Parameters are copied into queryParams, and a missing BillTypeID or BillNo gets an
            // empty string or 0, so both SQL parameters always have a value.
            param.CopyTo(queryParams);
            if (!queryParams.ContainsKey("BillTypeID"))
            {
                queryParams["BillTypeID"] = "";
            }
            if (!queryParams.ContainsKey("BillNo"))
            {
                queryParams["BillNo"] = 0;
            }
        }
        protected override System.Data.DataTable DoQuery(Galbenia.Web.Script.DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            string strSql = " SELECT e.ElyName AS PrintName,b.PrintTime,b.PrintCount,b.PrintIP FROM SS_BillPrintLog b";
                   // The LEFT JOIN keeps log rows that have no matching employee; their PrintName
                   // comes back null.
                   strSql += " LEFT JOIN dbo.BD_Employee e ON b.PrintEID=e.ElyID WHERE b.BillTypeID=@BillTypeID AND b.BillNo=@BillNo";

            // first and count are not used in the SQL, so every matching row is returned in one
            // table and also kept in the table field.
            table = dbHelper.ExecuteSQL(strSql, queryParams);

            return table;
        }

        protected override IHashObject DoSum(Galbenia.Web.Script.DbHelper dbHelper, out int itemCount)
        {
            // No totals are produced: the item count is 0 and no sum row is returned.
            itemCount = 0;
            return null;
        }
    }
}
