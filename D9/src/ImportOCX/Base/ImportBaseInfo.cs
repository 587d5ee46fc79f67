/*
 * Imports spreadsheet rows by calling a stored procedure, named by the caller, once for each row,
 * and collects one ImportResult per row. A single database helper serves the whole batch. Each
 * row's columns and the shared OperData values become procedure parameters, and the procedure's
 * return value and errmsg output are read back. A failing row is caught and recorded, so the
 * remaining rows still run.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Common;
using Galbenia.Web.Ajax;
using System.Data.SqlClient;
using Galbenia.Web;
using D9.Cache;

namespace D9.ImportOCX.Base
{
    public class ImportBaseInfo : IImportExec
    {
        public void ImportData(string ExecProcName, ConnectData connectData, HashObject OperData, HashObjectList ExcelData, ref List<ImportResult> resultData, ConfigInfo inConfigInfo = null)
        {
            using (var dbHelper = ImportUtils.CreateDbHelper(connectData))
            {
                for (int i = 0; i < ExcelData.Count; i++)
                {
                    IHashObject Row = ExcelData[i];

                    int j = 0;
                    string errMsg = "";
                    IHashObject param_out = new HashObject();

                    //添加参数
                    string oldRows = "";
                    // oldRows lists every column name, including "result", which is not sent as a
                    // parameter, and then each OperData name, each with a trailing comma. For
                    // example, columns Code, Name and result with OperData UserID give
                    // "Code,Name,result,UserID,".
                    foreach (KeyValuePair<string, object> item in Row)
                    {
                        if (item.Key != "result")
                        {
                            dbHelper.AddParameter(item.Key, item.Value);
                        }
                        oldRows += item.Key + ",";
                    }
                    if (OperData != null)
                    {
                        foreach (KeyValuePair<string, object> item in OperData)
                        {
                            dbHelper.AddParameter(item.Key, item.Value);
                            oldRows += item.Key + ",";
                        }
                    }

                    // Only the two cover procedures receive that name list, as ModifyRows.
                    if (ExecProcName == "UP_BD_CoverImportBtype" || ExecProcName == "UP_BD_CoverImportPtype")
                    {
                        dbHelper.AddParameter("ModifyRows", oldRows);           //原导入模块是否修改过，需要覆盖
                    }
                    // These four procedures get RowInt, the zero-based row index. So the third
                    // sheet row passes 2, while its result below reports rowid 3.
                    if (ExecProcName == "UP_BD_ImportGridColumn" || ExecProcName == "UP_BD_ImportGridFormula" || ExecProcName == "UP_BD_ImportQueryPlan" || ExecProcName == "UP_BD_ImportBillDefinedSet")
                    {
                        dbHelper.AddParameter("RowInt", i);           //报表序号主要用户报表导入单个Excel，分类区别
                    }
                    dbHelper.AddOutputParameter("errmsg", string.Empty);

                    try
                    {
                        // The return value becomes returnid, and errmsg is read from the output
                        // parameter added just above.
                        j = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(ExecProcName, out param_out);
                        errMsg = param_out["errmsg"].ToString();
                    }
                    catch (Exception e)
                    {
                        // Any exception, from the call or from reading errmsg, marks only this row
                        // with -1 and the exception message, and the loop moves on.
                        j = -1;
                        errMsg = e.Message;
                    }
                    resultData.Add(new ImportResult { rowid = i + 1, returnid = j, errmsg = errMsg });
                }
            }
        }
        /// <summary>
        /// 获取关键字段的键值对
        /// </summary>
        /// <param name="ProcName"></param>
        /// <returns></returns>
        public string GetKeys(string ProcName)
        {
            string keys = "";
            // Only two procedure names map to a key column. Any other name, null included, falls
            // to default and returns an empty string.
            switch (ProcName)
            {
                case "UP_BD_ImportOpeningFinance":
                    keys = "FinanceNo";
                    break;
                case "UP_BD_ImportOpeningARAP":
                    keys = "BTypeCode";
                    break;

                default:
                    break;
            }
            return keys;
        }

        private bool CheckRepeat(IHashObject Row, IHashObject LastRow, string[] keys, int i, ref string msg)
        {
            // With no keys, rows never count as duplicates. Otherwise every listed key must be
            // Equal, and the message names the earlier row by its rowid value.
            if (keys.Length == 0)
            {
                return false;
            }
            bool result = true;
            foreach (string key in keys)
            {
                if (!Row[key].Equals(LastRow[key]))
                {
                    result = false;
                    break;
                }
            }
            if (result)
            {
                msg = string.Format("与第【{0}】行重复", LastRow["rowid"]);
                return true;
            }
            return result;
        }
    }
}
