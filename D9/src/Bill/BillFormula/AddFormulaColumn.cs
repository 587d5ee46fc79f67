/*
 * Adds a custom formula column for a bill type by inserting a row into SS_BillFormula. The
 * column's data field is named CustomerColumnN, where N is one more than the highest number
 * already used for that bill type. The result is reported as a bool.
 */
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Newtonsoft.Json;
using Galbenia.Task;

namespace D9.Bill.BillFormula
{
    [NeedLogin]
    public class AddFormulaColumn : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        #region Ajax方法

        /// <summary>
        /// 新增公式列
        /// </summary>
        [WebMethod]
        public bool SaveFormulaColumn(IHashObject data)
        {
            // Sorting by length first makes CustomerColumn10 rank above CustomerColumn9. SUBSTRING
            // from position 15 drops the 14-character prefix, so CustomerColumn12 gives 12 and the
            // new field becomes CustomerColumn13. When none exist, @Number and the new name stay
            // NULL and ISNULL falls back to CustomerColumn1. The order value is the maximum across
            // all bill types plus one.
            string sql_Serachmax = @"DECLARE @ColumnDataField VARCHAR(100),@Number INT,@NewColumnDataField VARCHAR(100),@order INT 
 
                           SET  @ColumnDataField = (SELECT  TOP 1 ColumnDataField FROM dbo.SS_BillFormula WHERE ColumnDataField LIKE 'CustomerColumn%'  AND BillType=@BillType order by LEN(ColumnDataField) desc, ColumnDataField desc)
                           
                           SELECT @Number = SUBSTRING(@ColumnDataField,15,LEN(@ColumnDataField)-14)  
                           SELECT @NewColumnDataField =  'CustomerColumn'+ CONVERT(VARCHAR(10), @Number+1)
                         
                           SELECT @order=MAX([Order]) FROM SS_BillFormula 
                           SELECT @order=ISNULL(@order,0)+1
                           INSERT INTO dbo.SS_BillFormula (BillType,ColumnDataField,ColumnName,Formula,DisplayFormula,Remark,[order])
                           VALUES  (@BillType,isnull(@NewColumnDataField,'CustomerColumn1'),@ColumnName,'','','',@order)";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@BillType", data.GetValue<int>("billtype"));
                task.AddParameter("@ColumnName", data.GetValue<string>("ColumnName"));
                // Any SQL error is swallowed and reported only as false.
                try
                {
                    task.ExecuteNonQuerySQL(sql_Serachmax);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
