/*
 * Supplies the formula grid for one bill type. DoQuery reads the saved formulas and labels them
 * from the comma-separated ColumnDataField and ColumnName lists in the parameters. It then appends
 * placeholder rows for listed columns that have no saved formula. DoSum supplies no totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;
using Galbenia.Web.Ajax;

namespace D9.Bill.BillFormula
{
    /// <summary>
    /// 利润公式设置
    /// </summary>
    [Serializable]
    public class BillFormulaPagerSource : SpPagerDataSource
    {
        private DataTable table;
        public BillFormulaPagerSource(IHashObject param)
            : base(D9.BLL.SessionManager.ConnectionString)
        {
           
            // Copies the page parameters into the base queryParams, which supply @billtype,
            // @ColumnDataField and @ColumnName when DoQuery runs.
            param.CopyTo(queryParams);
        }

        override protected DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {

            // Stored ColumnName and ColumnDataField win; the split values are used only where the
            // stored ones are NULL. The name is joined to the data field through the shared rowid.
            // CalculationOrder numbers the rows 1, 2, 3... by [order].
            string sql = @"SELECT name.rowid,
CASE WHEN  f.ColumnName IS NULL THEN name.a  ELSE f.ColumnName END AS ColumnName,
CASE WHEN  f.ColumnDataField IS NULL THEN datafield.a  ELSE f.ColumnDataField END AS ColumnDataField,
f.BillType,f.Formula,f.DisplayFormula,f.Remark,f.id,f.[order],ROW_NUMBER() OVER( ORDER BY [order]) as CalculationOrder  FROM 
SS_BillFormula f
 LEFT JOIN 
(SELECT rowid, a FROM UF_OT_Split(@ColumnDataField,',')) datafield  ON datafield.a=f.ColumnDataField 
  LEFT JOIN 
(SELECT rowid,a FROM UF_OT_Split(@ColumnName,',')) name  ON  datafield.rowid = name.rowid
where  f.billtype=@billtype order by [order]";
            table = dbHelper.ExecuteSQL(sql, queryParams);
            if (!string.IsNullOrEmpty(queryParams.GetValue<string>("ColumnDataField","")))
            {
                string[] allDataField = queryParams.GetValue<string>("ColumnDataField", "").Split(',');
                string[] allColumnName = queryParams.GetValue<string>("ColumnName", "").Split(',');
                // Data fields and names are paired by index. For example, with "Qty,Price" and
                // "Quantity,Unit price" and only Price saved, one row is added for Qty with the
                // name "Quantity" and the current bill type. Added rows have no id, Formula or
                // order.
                for (int i = 0; i < allDataField.Length; i++)
                {
                    if (table.Select("ColumnDataField='"+allDataField[i]+"'").Length == 0)
                    {

                        DataRow row = table.NewRow();
                        row["ColumnDataField"] = allDataField[i];
                        row["ColumnName"] = allColumnName[i];
                        row["BillType"] = queryParams.GetValue<int>("billtype", 0);
                        table.Rows.Add(row);
                    }

                }
            }
            return table;
        }

        override protected IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            HashObject result = new HashObject();
            // The item count is reported as 0 and the sum hash is empty.
            itemCount = 0;
            return result;
        }

    }
}
