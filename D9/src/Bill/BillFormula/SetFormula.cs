/*
 * Edits the formula of a bill's column. Initialize copies the formula text and bill type from page
 * parameters into Context and builds a list of "field=name" pairs for the page. CheckFormula
 * checks each token, then has SQL Server compile the expression against an empty temporary table.
 * SaveData inserts the formula row, or updates it if it already exists.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Newtonsoft.Json;
using Galbenia.Task;
using System.Text.RegularExpressions;

namespace D9.Bill.BillFormula
{
    [NeedLogin]
    public class SetFormula : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // A missing key yields an empty string. billtype and the column lists are read by
            // indexer without a check.
            Context["FormulaStr"] = pageParams.ContainsKey("DisplayFormula") ? pageParams["DisplayFormula"] : "";
            Context["FormulaStrDataField"] = pageParams.ContainsKey("Formula") ? pageParams["Formula"] : "";
            Context["billtype"] = pageParams["billtype"];
            string setColumnName=pageParams["setColumnName"].ToString();
            string setColumnDataField = pageParams["setColumnDataField"].ToString();
            string[] arrColumnName=setColumnName.Split(',');
            string[] arrColumnDataField = setColumnDataField.Split(',');
            string arrSetSource="";
            // Names and data fields are paired by position, so both lists must have the same
            // count. With names "A,B" and fields "a1,b1" the result is "a1=A,b1=B". A shorter
            // field list makes the index throw.
            for (int i = 0; i < arrColumnName.Length; i++)
            {
                arrSetSource += arrColumnDataField[i] + "=" + arrColumnName[i] + ",";
            }
            // Split always returns at least one element, so a trailing comma is always present to
            // strip.
            Context["listdatasource"] = arrSetSource.Substring(0,arrSetSource.Length-1);
            
        }
        #region Ajax方法

        /// <summary>
        /// 验证公式是否正确
        /// </summary>
        /// <param name="formulaStr"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckFormula(string formulaStr)
        {
            // Operators and parentheses become separators. "[Qty]*(Price-2)" splits into "[Qty]",
            // "", "Price", "2", "".
            string[] allColumn=formulaStr.Replace('+',',').Replace('-',',').Replace('*',',').Replace('/',',').Replace('(',',').Replace(')',',').Split(',');
            foreach (string column in allColumn)
            {
                string token = column.Trim();
                // Each non-empty token must be a word, optionally in square brackets, or a signed
                // decimal literal. Anything else fails before any SQL is built.
                if (token.Length > 0 && !Regex.IsMatch(token, @"^\[?\w+\]?$") && !Regex.IsMatch(token.Replace(" ", ""), @"^[+-]?\d*[.]?\d*$"))
                {
                    return false;
                }
            }
            string sql_create = "CREATE TABLE #tempTable(";
            for (int i = 0; i < allColumn.Length; i++)
			{
                // Each distinct non-numeric token becomes a NUMERIC(18,4) column. A duplicate is
                // detected by finding "(" or "," followed by the name and the exact column text
                // already in the SQL built so far.
                if (!Regex.IsMatch(allColumn[i].Trim().Replace(" ",""), @"^[+-]?\d*[.]?\d*$") && !string.IsNullOrEmpty(allColumn[i].Trim()) && sql_create.IndexOf("(" + allColumn[i].Trim()+"  NUMERIC(18,4)")<0 && sql_create.IndexOf("," + allColumn[i].Trim()+"  NUMERIC(18,4)")<0)
			        {
                        sql_create += allColumn[i].Trim()+"  NUMERIC(18,4),";
			        }
			}
            // When no column was added, this removes the "(" instead, so a formula such as "1+2"
            // gives SQL that fails and the method returns false.
            sql_create = sql_create.Substring(0, sql_create.Length - 1);
            // Selecting the formula from the empty table makes SQL Server compile the expression,
            // so unknown names and syntax errors surface as exceptions. The table is then dropped
            // in the same batch.
            sql_create += ")  SELECT "+formulaStr+" AS cfiles FROM #tempTable DROP TABLE #tempTable";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                try
                {
                    task.ExecuteNonQuerySQL(sql_create);
                }
                catch
                {
                    // Any execution error is reported only as false.
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 保存公式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public bool SaveData(IHashObject data)
        {
            // The upsert is keyed on ColumnDataField plus BillType. An insert takes an order one
            // above the maximum across all bill types. An update changes only Formula, Remark and
            // DisplayFormula, leaving ColumnName and Order as they were.
            string sql_save = @"
                        if not exists(SELECT 1 FROM dbo.SS_BillFormula WHERE ColumnDataField= @ColumnDataField AND BillType=@BillType)
                        BEGIN
                           DECLARE @order INT 
                           SELECT @order=MAX([Order]) FROM SS_BillFormula 
                           SELECT @order=ISNULL(@order,0)+1
	                       INSERT INTO [dbo].[SS_BillFormula] ([BillType],[ColumnDataField],[ColumnName],[Formula],[DisplayFormula],[Remark],[Order]) values (@BillType,@ColumnDataField,@ColumnName,@Formula,@DisplayFormula,@Remark,@order) 
                        END
                        Else
                        BEGIN
	                        Update [SS_BillFormula] set [Formula] = @Formula,[Remark]=@Remark,[DisplayFormula]=@DisplayFormula WHERE ColumnDataField= @ColumnDataField AND BillType=@BillType
                        END";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@BillType", data.GetValue<int>("billtype"));
                task.AddParameter("@ColumnDataField", data.GetValue<string>("columndatafield"));
                task.AddParameter("@ColumnName",data.GetValue<string>("columnname"));
                task.AddParameter("@Formula", data.GetValue<string>("formula"));
                task.AddParameter("@DisplayFormula", data.GetValue<string>("displayformula"));
                task.AddParameter("@Remark", data.GetValue<string>("remark"));
                try
                {
                    task.ExecuteNonQuerySQL(sql_save);
                }
                catch
                {
                    // Errors are swallowed, so callers see only false.
                    return false;
                }
                return true;
            }
        }
        #endregion

    }
}
