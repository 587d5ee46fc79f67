/*
 * Runs one stored procedure per spreadsheet row through a single database helper and collects a
 * result for each row. Rows are numbered first, so each result can point back to its spreadsheet
 * line. Each call gets the row's columns and the operator values as parameters, plus an errmsg
 * output. CheckRepeat compares a row with a range of earlier rows on five key columns.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.ImportOCX.Model;

namespace D9.ImportOCX.Base
{
    public class ImportOpeningStock : IImportExec
    {
        public void ImportData(string ExecProcName, ConnectData connectData, HashObject OperData,
            HashObjectList ExcelData, ref List<ImportResult> resultData, ConfigInfo inConfigInfo)
        {
            using (var dbHelper = ImportUtils.CreateDbHelper(connectData))
            {
                for (int t = 0; t < ExcelData.Count; t++)
                {

                    // The numbering is 1-based, so the first row gets 1.
                    ExcelData[t]["rowid"] = t + 1;

                }

                var keys = new string[] {"PUserCode","KUserCode" };
                var myc = new myComparer(keys);
                for (int i = 0; i < ExcelData.Count; i++)
                {
                    int returnid = 0;
                    string errmsg = "";
                    IHashObject Row = ExcelData[i];
                    IHashObject dur = new HashObject();
                    foreach (var val in Row)
                    {
                        // rowid and result are left out, so only spreadsheet columns become
                        // procedure parameters.
                        if (val.Key != "rowid" && val.Key != "result")
                            dbHelper.AddParameter(val.Key, val.Value);
                    }
                    if (OperData != null)
                    {
                        foreach (var val in OperData)
                        {
                            dbHelper.AddParameter(val.Key, val.Value);
                        }
                    }
                    // The procedure's message comes back through this output and is read from dur
                    // after the call.
                    dbHelper.AddOutputParameter("errmsg", string.Empty);
                    try
                    {
                        returnid = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(ExecProcName, out dur);
                        errmsg = dur["errmsg"].ToString();
                    }
                    catch (Exception e)
                    {
                        // A failing row is recorded with -1 and the exception message, and the
                        // loop goes on to the next row.
                        returnid = -1;
                        errmsg = e.Message;
                    }
                    resultData.Add(new ImportResult() { rowid = Convert.ToInt32(Row["rowid"]), returnid = returnid, errmsg = errmsg });
                }

            }
        }

       

        /// <summary>
        /// Compares Row with rows lastindex up to i-1 on all five keys and stops at the first full
        /// match, setting msg to include that row's rowid; when lastindex equals i the range is
        /// empty and the result is false.
        /// </summary>
        private bool CheckRepeat(IHashObject Row, IHashObjectList ExcelData, int lastindex, int i, ref string msg)
        {
            if (lastindex == i) return false;
            bool is_repeat = true;
            var keys = new string[] { "PUserCode", "KUserCode", "PtUserCode", "Ppt1Name","Ppt2Name" };
            for (int j = lastindex; j < i; j++)
            {
                is_repeat = true;
                foreach (var key in keys)
                {
                    if (!Row[key].Equals(ExcelData[j][key]))
                    {
                        is_repeat = false;
                        break;
                    }
                }
                if (is_repeat)
                {
                    msg = string.Format("与第【{0}】行重复", ExcelData[j]["rowid"]);
                    return true;
                }
            }
            return is_repeat;
        }
    }
}
