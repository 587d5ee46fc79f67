/*
 * Downloads the WeChat Pay statement for one bill date, parses its CSV text into hash rows and
 * upserts them into dbo.OT_WXStateBill. DownState drives the flow. ExcuteDown runs once for
 * successful trades and once for refunds, and each run passes the returned text to GetStatement,
 * which appends rows to the shared listData. SaveStatement then writes every buffered row and
 * clears the list. The static cosRelatin map, built once by the static constructor, translates the
 * statement's Chinese column headers into table column names, and GetWXCfg loads the payment
 * settings for the session profile before each download.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Galbenia.Configuration;
using Galbenia.Logging;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using WeiXinGraspSdk;

namespace D9.SysSet
{
    /// <summary>
    /// Js类：下载微信对账单管理
    /// </summary>
    [NeedLogin]
    public class DownStatement
    {
        #region 属性

        /// <summary>
        /// Rows parsed from both downloads wait here until SaveStatement writes them; each element
        /// is an IHashObject keyed by table column name.
        /// </summary>
        protected ArrayList listData = ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// Upsert template: {0} adds refund columns to the UPDATE, {1} and {2} add refund column
        /// names and values to the INSERT, and {3} narrows both WHERE clauses so that trade and
        /// refund rows for one BillCode are kept as separate records.
        /// </summary>
        private string insertSql = @"IF EXISTS (SELECT 1 FROM dbo.OT_WXStateBill WHERE BillCode = @BillCode {3})
                                     UPDATE dbo.OT_WXStateBill
                                       SET TradeTime = @TradeTime, SubMchID = @SubMchID, DeviceID = @DeviceID, MchBillCode = @MchBillCode, 
                                           UserIdentify = @UserIdentify, TradeType = @TradeType, TradeStatus = @TradeStatus, TradeBank = @TradeBank, 
                                           Currency = @Currency, Total = @Total, Privilege = @Privilege, GoodsName = @GoodsName, MchData = @MchData, 
                                           Poundage = @Poundage {0}
                                     WHERE BillCode = @BillCode {3}
                                     ELSE
                                     INSERT INTO dbo.OT_WXStateBill(TradeTime,SubMchID,DeviceID,BillCode,MchBillCode,UserIdentify,TradeType,TradeStatus,
                                                                    TradeBank,Currency,Total,Privilege,GoodsName,MchData,Poundage,Rate {1})
                                                            VALUES (@TradeTime,@SubMchID,@DeviceID,@BillCode,@MchBillCode,@UserIdentify,@TradeType,@TradeStatus,
                                                                    @TradeBank,@Currency,@Total,@Privilege,@GoodsName,@MchData,@Poundage,@Rate {2})";
        private string retColUpdateSql = @", Rate = @Rate, RetBillCode = @RetBillCode, MchRetBillCode = @MchRetBillCode, 
                                           RetTotal = @RetTotal, RetPrivilege = @RetPrivilege, RetType = @RetType, RetStatus = @RetStatus, 
                                           RetCreateTime = @RetCreateTime, RetSuccessTime = @RetSuccessTime";
        private string retClauseSql = " AND RetBillCode = @RetBillCode ";
        private string successClauseSql = " AND RetBillCode = '' ";
        private string retColSql = ",RetBillCode,MchRetBillCode,RetTotal,RetPrivilege,RetType,RetStatus,RetCreateTime,RetSuccessTime";
        private string retColInsertSql = ",@RetBillCode,@MchRetBillCode,@RetTotal,@RetPrivilege,@RetType,@RetStatus,@RetCreateTime,@RetSuccessTime";
        /// <summary>
        /// Header-to-column map shared by all instances; it is filled once in the static
        /// constructor, so it is ready before any statement is parsed.
        /// </summary>
        private static IHashObject cosRelatin;
        static DownStatement()
        {
            cosRelatin = new HashObject();
            GetColsRelation();
        }
        #endregion
        /// <summary>
        /// 下载微信对账单
        /// </summary>
        /// <param name="billDate">账单日期</param>
        public void DownState(string billDate)
        {
            try
            {
                // Both bill types are downloaded into listData before anything is saved, so one
                // SaveStatement call writes trade and refund rows together; a failed download is
                // logged inside ExcuteDown and does not stop the next one.
                ExcuteDown(billDate, "SUCCESS");
                ExcuteDown(billDate, "REFUND");
                SaveStatement();
             }
            catch (Exception ex)
            {
                Log.ErrorFormat("下载微信对账单失败：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 执行下载任务
        /// </summary>
        /// <param name="billDate">账单日期</param>
        /// <param name="billType">账单下载类型</param>
        /// <returns></returns>
        private bool ExcuteDown(string billDate, string billType)
        {
            WxPayData data = new WxPayData();
            data.SetValue("bill_date", billDate);
            data.SetValue("bill_type", billType);

            try
            {
                string profile = SessionManager.GetProfile();
                GetWXCfg(profile);
                // The profile's settings must be in place before this call, which is why GetWXCfg
                // runs first.
                WxPayData download = WxPayApi.DownloadBill(data, profile, 6);
                // Any return_code value in the response is treated as a failed download, so only
                // responses without it reach the parser.
                if (download.GetValue("return_code") != null)
                {
                    Log.Info(string.Format("下载微信对账单失败:{0}", download.GetValue("return_code")));
                }
                else
                {
                    GetStatement(download, billType);
                }
            }
            catch (Exception ex)
            {
                Log.Info(string.Format("调用微信对账单接口异常:{0}", ex));
            }
            // Returns true on every path; failures are reported only through the log.
            return true;
        }

        /// <summary>
        /// 保存账单
        /// </summary>
        private void SaveStatement()
        {
            // Trade rows match on BillCode with an empty RetBillCode and update no refund columns;
            // refund rows match on BillCode plus RetBillCode and also write Rate and the refund
            // columns.
            string successSql = string.Format(insertSql, string.Empty, string.Empty, string.Empty,successClauseSql);
            string retSql = string.Format(insertSql, retColUpdateSql, retColSql, retColInsertSql,retClauseSql);

            //执行保存操作
            using (var task = new Task(SessionManager.ConnectionString))
            {
                foreach (var data in listData)
                {
                    try
                    {
                        //设置参数
                        foreach (var item in (IHashObject)data)
                            task.AddParameter(string.Format("@{0}", item.Key), item.Value);
                        
                        // Rows that carry a RetCreateTime key, which a refund statement's columns
                        // produce, take the refund statement; all other rows take the trade
                        // statement.
                        task.ExecuteIntSQL(((IHashObject)data).ContainsKey("RetCreateTime") ? retSql : successSql);
                    }
                    catch (Exception ex)
                    {
                        // A failing row is logged with its BillCode, and the loop moves on to the
                        // next row.
                        Log.Error(string.Format("对账单保存失败:微信订单号:{0}{1}", ((IHashObject)data)["BillCode"], ex.Message));
                    }
                }
                // The buffer is emptied even when some rows failed, so failed rows are not written
                // again by a later save on this instance.
                listData.Clear();
            }
        }

        /// <summary>
        /// 解析返回结果
        /// </summary>
        /// <param name="result">微信结果集</param>
        /// <param name="billType">交易或退款订单标识</param>                
        private void GetStatement(WxPayData result, string billType)
        {
            try
            {
                var stateCSV = result.GetValue("result");
                if (stateCSV == null) return;
                string content = stateCSV.ToString();
                if (string.IsNullOrWhiteSpace(content)) return;

                string[] rowsLen = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                int rows = rowsLen.Length;
                string[] cols = rowsLen[0].Split(',');
                string jumpCol = "公众账号ID,商户号";
                for (int i = 1; i < rows - 2; i++)
                {
                    // Fields are separated by a comma followed by a backtick, so only the first
                    // field still starts with a backtick, which is stripped below; for "`a,`b" the
                    // split gives "`a" and "b", which are stored as "a" and "b".
                    string[] value = rowsLen[i].Split(new string[] { ",`" }, StringSplitOptions.None);
                    IHashObject obj = new HashObject();
                    for (int j = 0; j < value.Length; j++)
                    {
                        // jumpCol is matched as a substring, which skips the two headers that have
                        // no entry in cosRelatin; headers are looked up by field position, so a
                        // row with more fields than headers raises an exception that the catch
                        // below logs, ending the parse.
                        if (jumpCol.Contains(cols[j])) continue;
                        obj[cosRelatin[cols[j]].ToString()] = j == 0 ? value[j].Replace("`", string.Empty) : value[j];
                    }

                    if (billType == "ALL")
                    {
                        obj["RetCreateTime"] = null;
                        obj["RetSuccessTime"] = null;
                    }
                    else if (billType == "REFUND")
                    {
                        // Blank or missing refund success times are replaced with null, and any
                        // other value is kept as it is.
                        obj["RetSuccessTime"] = obj["RetSuccessTime"] == null || string.IsNullOrWhiteSpace(obj["RetSuccessTime"].ToString()) ? null : obj["RetSuccessTime"];
                    }

                    listData.Add(obj);
                }
            }
            catch (Exception ex)
            {
                // Rows added before a parse error stay in listData and are still saved.
                Log.Error(string.Format("对账单解析失败:{0}", ex.Message));
            }
        }

        /// <summary>
        /// 对账单与UI字段转换
        /// </summary>
        private static void GetColsRelation()
        {
            string colCodeS = "交易时间,子商户号,设备号,微信订单号,商户订单号,用户标识,交易类型,交易状态,付款银行,货币种类,总金额,代金券或立减优惠金额,企业红包金额,商品名称,商户数据包,手续费,费率,微信退款单号,商户退款单号,退款金额,代金券或立减优惠退款金额,企业红包退款金额,退款类型,退款状态,退款申请时间,退款成功时间";
            // Fields pair with headers by position. Both coupon columns map to Privilege and both
            // refund-coupon columns map to RetPrivilege, so when a row has both, the later
            // column's value overwrites the earlier one.
            string relationFieldS = "TradeTime,SubMchID,DeviceID,BillCode,MchBillCode,UserIdentify,TradeType,TradeStatus,TradeBank,Currency,Total,Privilege,Privilege,GoodsName,MchData,Poundage,Rate,RetBillCode,MchRetBillCode,RetTotal,RetPrivilege,RetPrivilege,RetType,RetStatus,RetCreateTime,RetSuccessTime";
            string[] cols = colCodeS.Split(',');
            string[] fields = relationFieldS.Split(',');
            for (int i = 0; i < cols.Length; i++)
            {
                cosRelatin[cols[i]] = fields[i];
            }
        }

        /// <summary>
        /// 获取微信配置
        /// </summary>
        private void GetWXCfg(string profile)
        {
            try
            {
                // Settings are built once per profile; later downloads reuse whatever
                // WxPayConfigSettings already holds.
                if (WxPayConfigSettings.IsSet(profile))
                    return;

                // The account's stored payment settings, as the application's config event reads them.
                IHashObject hasObj = new D9.BLL.Login.WXPayDBConfig().QueryWXPaySetDataForCache(SessionManager.GetLoginUser()) ?? new HashObject();
                // A missing query result falls back to an empty hash, so AppID, MchID, SubMchID
                // and Notity_URL become empty strings; the log and report levels come from app
                // settings.
                WxPayConfigSettings.SetValue(profile, new WxPayConfig()
                {
                    AppID = hasObj.GetValue<string>("AppID", string.Empty),
                    AppSecret = "YOUR_APP_SECRET",
                    Log_Level = AppSettings.GetInt("WXLog_Level"),
                    Notity_URL = hasObj.GetValue<string>("Notity_URL", string.Empty),
                    Report_Level = AppSettings.GetInt("WXReport_Level"),
                    ServerKey = "",
                    ServerMCHID = hasObj.GetValue<string>("MchID", string.Empty),
                    SSLCert_Password = "",
                    SSLCert_Path = "",
                    Sub_MCHID = hasObj.GetValue<string>("SubMchID", string.Empty)
                });
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the download still goes ahead with whatever
                // configuration the profile already has.
                Log.ErrorFormat("获取微信配置发生异常：{0}", ex.Message);
            }
        }
    }
}
