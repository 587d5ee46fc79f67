/*
 * Stores and checks a stock formula kept in the Remark column of SS_OtherCfg row 102. Initialize
 * loads the current formula into Context. CheckFormula whitelists characters and column names,
 * then compiles the formula in a SELECT over an empty temp table holding the six allowed columns.
 * SaveData inserts or updates row 102, binding the text as a parameter.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using StructureMap;
using D9.Interface.Model;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class FormulaSetting : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["FormulaStr"] = GetFormula();
        }
        private string GetFormula()
        {
            string sql = "select top 1 remark from ss_othercfg where id = 102 ";
            DataRow dr;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                try
                {
                    dr = task.ExecuteFirstRowSQL(sql);
                }
                catch
                {
                    // Any database error gives an empty formula rather than failing the page load.
                    return "";
                }
            }
            return dr["remark"].ToString();
        }
        [WebMethod, NeedSyncProxy]
        public bool CheckFormula(string formulaStr)
        {
            // The whitelist runs before the formula is concatenated into SQL.
            if (!IsFormulaExpression(formulaStr))
                return false;
            // The temp table has no rows, so the SELECT only tests that the expression parses and
            // names existing columns. An empty formula passes the whitelist but fails here as
            // "SELECT  AS virtualqty".
            string sql = @"CREATE TABLE #tempTable(Qty NUMERIC(18,4),BuyOrderQty NUMERIC(18,4),SaleOrderQty NUMERIC(18,4),DraftQty NUMERIC(18,4),BuyNotValidQty NUMERIC(18,4),SaleNotValidQty NUMERIC(18,4)) SELECT " + formulaStr + " AS virtualqty FROM #tempTable DROP TABLE #tempTable";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                try
                {
                    task.ExecuteNonQuerySQL(sql);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        private static bool IsFormulaExpression(string formulaStr)
        {
            // Allows only letters, digits, underscore, whitespace, '.', + - * / and parentheses;
            // null fails.
            if (formulaStr == null || !Regex.IsMatch(formulaStr, @"^[A-Za-z0-9_\s\.\+\-\*/\(\)]*$"))
                return false;
            string[] columns = { "Qty", "BuyOrderQty", "SaleOrderQty", "DraftQty", "BuyNotValidQty", "SaleNotValidQty" };
            // Every identifier-like word must be one of the six columns, ignoring case: "qty -
            // DraftQty*2" passes, "Qty+Price" fails. An empty string has no words and so returns
            // true.
            return Regex.Matches(formulaStr, @"\b[A-Za-z_][A-Za-z0-9_]*").Cast<Match>()
                .All(m => columns.Contains(m.Value, StringComparer.OrdinalIgnoreCase));
        }
        [WebMethod]
        public bool SaveData(string formulaStr)
        {
            // Inserts row 102 with CfgName VirtualFormula and CfgValue 0 when it is missing, and
            // otherwise updates only Remark.
            string sql = @"if not exists(select 1 from ss_othercfg where id = 102 )
                        BEGIN
	                        INSERT INTO [dbo].[SS_OtherCfg] ([ID],[CfgName],[CfgValue],[Remark]) values (102,'VirtualFormula',0,@formulaStr) 
                        END
                        Else
                        BEGIN
	                        Update [SS_OtherCfg] set [Remark] = @formulaStr where ID=102
                        END";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@formulaStr", formulaStr);
                try
                {
                    task.ExecuteNonQuerySQL(sql);
                }
                catch
                {
                    // Any database error returns false.
                    return false;
                }
            }
            return true;
        }
    }
}
