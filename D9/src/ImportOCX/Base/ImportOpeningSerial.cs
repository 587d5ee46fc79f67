/*
 * Imports opening-stock serial numbers, where one goods row may be followed by rows that carry
 * only further serials. Rows are numbered and then grouped. A row with any goods column filled
 * starts a new group and first flushes the previous group through SaveData, while a row with blank
 * goods columns adds its serial to the current group. Each serial is checked against
 * BD_OpeningSerial first; one that already exists is reported as an error and left out of the
 * group. SaveData calls the stock procedure once per group inside a transaction, then inserts the
 * group's serials linked to the stock detail id it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Galbenia.Web.Script;

namespace D9.ImportOCX.Base
{
    public class ImportOpeningSerial:IImportExec
    {
        public void ImportData(string ExecProcName, ConnectData connectData, HashObject OperData, HashObjectList ExcelData, ref List<ImportResult> resultData, ConfigInfo inConfigInfo = null)
        {
            using (var dbHelper = ImportUtils.CreateDbHelper(connectData))
            {
                #region 添加行号
                for (int i = 0; i < ExcelData.Count; i++)
                {
                    // rowid is stored in each row so that results can refer to the 1-based sheet
                    // row; SaveData uses it to find the group's head row and does not send it as a
                    // parameter.
                    ExcelData[i]["rowid"] = i + 1;
                }
                #endregion

                Dictionary<int, string> serials = new Dictionary<int, string>(); //当前需要保存在存储过程中的序列号
                IHashObject inital=new HashObject();

                for (int i = 0; i < ExcelData.Count; i++)
                {
                    var item = ExcelData[i];

                    // A new goods row closes the group collected so far. The first row never does
                    // this, because nothing has been collected yet.
                    if (i!=0 && !CheckEmpty(item))  //需要执行存储过程
                    {
                        SaveData(dbHelper,inital,serials,resultData);
                    }

                    // Row 0 always starts a group, even if its goods columns are empty. For
                    // example, rows [goods A, blank, blank, goods B] form the groups {0,1,2} and
                    // {3}.
                    if (i == 0 || !CheckEmpty(item))    //初始化
                    {
                        inital = item;
                        serials =new Dictionary<int,string>();
                    }

                    dbHelper.AddParameter("@Serial", item["Serial"]);
                    // One result is appended per row, in order, so resultData[i] belongs to row i
                    // as long as the list starts empty, as it does in ExecProc. SaveData relies on
                    // this when it overwrites entries by the zero-based row index used as the
                    // serials key.
                    if (dbHelper.ExecuteIntSQL("SELECT COUNT(1) FROM BD_OpeningSerial WHERE Serial=@Serial") > 0)    //存在序列号
                    {
                        resultData.Add(new ImportResult { rowid = Convert.ToInt32(item["rowid"]), returnid = -1, errmsg = "序列号在期初库存中已经存在" });
                    }
                    else
                    {
                        resultData.Add(new ImportResult { rowid = Convert.ToInt32(item["rowid"]), returnid = 0, errmsg = "" });
                        serials.Add(i, item["Serial"].ToString());
                    }
                }

                // The last group is never flushed inside the loop, so it is saved here if it holds
                // at least one new serial.
                if (serials.Count > 0)
                {
                    SaveData(dbHelper, inital, serials, resultData);
                }
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveData(DbHelper dbHelper,IHashObject Row, Dictionary<int, string> serials, List<ImportResult> resultData)
        {
            int returnValue = 0;
            string errMsg = "";
            IHashObject param_out = new HashObject();

            // The group's head row supplies the procedure parameters. rowid, Serial and result are
            // skipped, and the serials reach the procedure only as a count in @Qty.
            foreach (KeyValuePair<string,object> keypair in Row)
            {
                if (keypair.Key == "rowid" || keypair.Key == "Serial" || keypair.Key == "result")
                {
                    continue;
                }
                dbHelper.AddParameter(keypair.Key,keypair.Value);
            }

            dbHelper.AddParameter("@Qty", serials.Count);
            dbHelper.AddOutputParameter("@errmsg", string.Empty);
            dbHelper.AddOutputParameter("@StockDetailID", 0);

            // The procedure call and the serial insert share one transaction, so an exception in
            // either rolls both back.
            dbHelper.BeginTransaction();
            try
            {
                returnValue=dbHelper.ExecuteOutputParameterProcedureAndReturnValue("UP_BD_ImportOpeningGoodsSerial", out param_out);
                errMsg = param_out["@errmsg"].ToString();


                // Serials are inserted only when the procedure returns 0. Any other return value
                // is still committed and is reported on every row of the group.
                if (returnValue == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("INSERT INTO dbo.BD_OpeningSerial (Serial ,StockDetailID) VALUES");

                    int serialIndex = 0;
                    foreach (KeyValuePair<int, string> item in serials)
                    {
                        // This builds one multi-row INSERT with a numbered parameter per serial,
                        // all sharing one stock detail id. Three serials give
                        // (@Serial0,@StockDetailID),(@Serial1,@StockDetailID),(@Serial2,@StockDetailID),
                        // and the last comma is trimmed before execution.
                        sb.AppendFormat("(@Serial{0},@StockDetailID),", serialIndex);
                        dbHelper.AddParameter("@Serial" + serialIndex, item.Value);
                        serialIndex++;
                    }

                    dbHelper.AddParameter("@StockDetailID",param_out["@StockDetailID"]);

                    dbHelper.ExecuteNonQuerySQL(sb.ToString().TrimEnd(','));
                }

                dbHelper.CommitTransaction();
            }
            catch (Exception e)
            {
                returnValue = -1;
                errMsg = e.Message;
                dbHelper.RollbackTransaction();
            }
            
            foreach (KeyValuePair<int, string> item in serials)
            {
                // Every row of the group gets the same returnid, but only the head row, found by
                // its rowid, carries the message. Rows whose serial already existed are not in
                // serials and keep their -1 result. If the head row was one of them, the message
                // appears on no row.
                resultData[item.Key] = new ImportResult { rowid = item.Key + 1, returnid = returnValue, errmsg = item.Key == Convert.ToInt32(Row["rowid"]) - 1 ? errMsg : "" };
            }   
        }
        /// <summary>
        /// 各个列值是否为空
        /// </summary>
        /// <param name="Row"></param>
        /// <returns></returns>
        private bool CheckEmpty(IHashObject Row)
        {
            string[] keys = { "PUserCode", "KUserCode", "PtUserCode", "Ppt1Name", "Ppt2Name", "Price" };

            foreach (var item in keys)
            {
                // Only a value equal to the string "" counts as empty, so a non-string value such
                // as a numeric 0 in Price makes the row a goods row.
                if (!Row[item].Equals(""))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 校验重复性
        /// </summary>
        /// <param name="Row">当前行</param>
        /// <param name="ExcelData">行集合</param>
        /// <param name="lastindex">上一个不同行</param>
        /// <param name="i">当前行序号</param>
        /// <param name="msg">错误信息</param>
        /// <returns></returns>
        private bool CheckRepeat(IHashObject Row, HashObjectList ExcelData, int lastindex, int i, ref string msg)
        {
            // Compares the current row with rows lastindex through i-1 on five goods columns,
            // leaving out Price, and reports the first match by its rowid.
            if (lastindex == i)
            {
                return false;
            }
            bool result = true;

            string[] keys = { "PUserCode", "KUserCode", "PtUserCode", "Ppt1Name", "Ppt2Name" };
            for (int j = lastindex; j < i; j++)
            {
                result = true;
                foreach (string key in keys)
                {
                    if (!Row[key].Equals(ExcelData[j][key]))
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                {
                    msg = string.Format("与第【{0}】行重复", ExcelData[j]["rowid"]);
                    return true;
                }
            }
            return result;
        }
    }
}
