/*
 * Serves the profit-formula settings page. Initialize sets the dialog size, the bill type and a
 * BillFormulaPagerSource built from the page parameters. The Ajax methods delete formulas and swap
 * the calculation order of two formulas. They run SQL directly on SS_BillFormula through a Task
 * opened with the session connection string.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using System.Data;
using Newtonsoft.Json;
using Galbenia.Web.Script.UI;
using D9.Interface.BLL;
using System.CodeDom;
using System.CodeDom.Compiler;
using D9.Base;

namespace D9.Bill.BillFormula
{
    /// <summary>
    /// 利润公式设置
    /// </summary>
    public class BillFormulaPage : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 800;
            // Missing "billtype" falls back to 0.
            Context["billtype"] = pageParams.GetValue<int>("billtype", 0);
            Context["datasource"] = new BillFormulaPagerSource(pageParams);       
        }

        override protected int GetMenuId()
        {
            return 0;
        }
        #region Ajax方法

        /// <summary>
        /// 删除指定公式
        /// </summary>
        [WebMethod]
        public bool DeleteFormula(IHashObject data)
        {
            // The base statement removes every formula of the bill type; the optional filter below
            // narrows it to one column.
            string sql_Formula = @"DELETE FROM dbo.SS_BillFormula WHERE BillType=@BillType  ";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                try
                {
                    // With an empty or absent ColumnDataField no filter is appended and all
                    // formulas of that bill type go. Otherwise only that column's formula is
                    // deleted. Values are passed as parameters, not written into the SQL text.
                    if (data.GetValue<string>("ColumnDataField", "") != "")
                    {
                        sql_Formula += " AND ColumnDataField=@ColumnDataField";
                        task.AddParameter("@ColumnDataField", data.GetValue<string>("ColumnDataField"));
                    }
                    task.AddParameter("@BillType", data.GetValue<int>("billtype"));
                    task.ExecuteNonQuerySQL(sql_Formula);
                }
                catch
                {
                    // Any exception, from parameters or execution, is reported to the client only
                    // as false.
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 交换顺序
        /// </summary>
        /// <param name="id1"></param>
        /// <param name="id2"></param>
        [WebMethod]
        public void SaveOrders(int id1, int id2, int billtype)
        {
            // An ID of 0 means nothing was selected, so the database is left untouched.
            if (id1 == 0 || id2 == 0)
            { return; }
            // Both order values are read before either update runs, so each row receives the
            // other's old value. For example, id1 with order 3 and id2 with order 5 end with 5 and
            // 3. The billtype condition keeps the swap inside one bill type.
            string sql_save = @"DECLARE @orders1 INT ,@orders2 INT
                           SELECT @orders1 = [ORDER] FROM  SS_BillFormula WHERE id=@id1 and billtype=@billtype
                           SELECT @orders2 = [ORDER] FROM  SS_BillFormula WHERE id=@id2  and billtype=@billtype
                           UPDATE SS_BillFormula SET [order]=@orders1 WHERE id=@id2  and billtype=@billtype
                           UPDATE SS_BillFormula SET [order]=@orders2 WHERE id=@id1  and billtype=@billtype";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@id1", id1);
                task.AddParameter("@id2", id2);
                task.AddParameter("@billtype", billtype);
                task.ExecuteNonQuerySQL(sql_save);
            }
        }
        #endregion

    }
}
