/*
 * Serves the posted-bill query page: it sets the page's permission flags, supplies the default
 * filter plan, and builds a paged grid source that runs one stored procedure for the rows and
 * another for the totals. It also exposes web methods the page calls for edit, red and restore
 * rights, period checks, restoring archived bills, WeiXin refund prompts and refunds, and deleting
 * drafts. Every database method opens its own Task on SessionManager.ConnectionString and disposes
 * it, so the methods share no state beyond the session. Permission checks throughout let user id 1
 * pass before any OperatorLimit lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Common;
using D9.Model;
using D9.BLL.SysSet;
using OneV.HttpSDK;
using Newtonsoft.Json.Linq;
using System.Web;
using D9.Cache;
using StructureMap;
using System.Data;
using Galbenia.Web.Ajax;
using WeiXinGraspSdk;
using System.IO;
using System.Reflection;
using D9.DAL.Bill;
using D9.Interface.Model;
using System.Management;
using System.Timers;
using D9.BLL.Bill;

namespace D9.Report
{
    public class PostBill : ReportParent
    {
        /// <summary>
        /// Fills the Context flags the page script reads. CanDelete needs both a red permission
        /// (either of two codes) and code 1711610, so holding only one side gives false.
        /// </summary>
        public override void InitializeContext() {
            Context["Today"] = DateTime.Today.ToString("yyy-MM-dd");
            Context["CanModify"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1710110);
            Context["CanRed"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1710210) || OperatorLimit.GetLimit(1710310);
            Context["CanRestore"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1710910);
            Context["CfgLimit"] = OperatorLimit.GetCfgLimit(4002);
            Context["CanDelete"] = (SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1710210) || OperatorLimit.GetLimit(1710310))
                && (SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1711610));
            Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false, null);
        }

        /// <summary>
        /// 配置项
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            var HashObject = new HashObject();
            // Example: on the 17th, AddDays(-17 + 1) = AddDays(-16), which lands on the 1st of the
            // same month.
            HashObject["BeginDate"] = DateTime.Now.Date.AddDays((-DateTime.Now.Day + 1));//本月的月初(开始查询的时间)
            HashObject["EndDate"] = DateTime.Now.Date;//当日(结束查询的时间)
            HashObject["DateType"] = 0;//--查询日期类型(0业务日期、1系统日期)
            HashObject["BillTypeID"] = "";//--单据代码
            HashObject["WeiXin"] = 0;//--微信查询类型(0、全部数据、1微信数据)
            HashObject["BillCodeMatch"] = 1;//--单据号匹配(0全匹配、1模糊匹配、2以什么开始)
            HashObject["FullNameMatch"] = 0;//--往来单位匹配
            HashObject["UserCodeMatch"] = 1;//--自编码匹配
            HashObject["LogistBillNoMatch"] = 1;//--物流单号匹配
            HashObject["SummaryMatch"] = 0;//--摘要匹配
            HashObject["DescriptionMatch"] = 0;//--备注匹配
            // OrderType indexes the sOrderType array in DataSource, so 1 selects BillDate.
            // OrderSeq is compared only against OrderSeq.Asc there, and any other value sorts
            // descending.
            HashObject["OrderType"] = 1; //--排序依据类型
            HashObject["OrderSeq"] = 2;//--排序顺序(0-顺序，1-倒序)
            HashObject["ShowRed"] = 2;//--显示红冲(0-不显示，1-显示，2-全部)

            return HashObject;
        }

        /// <summary>
        /// GridSpPagerSource gets two callbacks: the first returns one page of rows from
        /// UP_OT_QueryPostBill, and the second returns totals from UP_OT_QueryPostBillSum. Both
        /// bind the same parameters in the same way so the totals describe the same filtered set. A
        /// new filter must be added to both lists.
        /// </summary>
        public override IPagerDataSource DataSource(string conString = null)
        {
            return new GridSpPagerSource(pageParams, (param,task) =>
            {
                var jsonData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                // Index 0 is empty, and OrderType is used as a raw index, so a value outside 0..5
                // throws IndexOutOfRangeException.
                string[] sOrderType = { "", "BillDate", "BillTypeID", "BillCode", "CreateTime", "PosTime" };
                // Worked example: OrderType 1 descending gives "BillDate" + " DESC,BillTypeID" + "
                // DESC,BillNo Desc". OrderType 1 ascending gives "BillDate,BillTypeID". OrderType
                // 3 descending gives "BillCode DESC,BillNo Desc".
                var sOrderByBillType = (param.GetValue<int>("OrderSeq", 2) == (int)OrderSeq.Asc ? "" : " DESC") + ",BillTypeID";
                var sOrderField = sOrderType[param.GetValue<int>("OrderType", 2)] + (param.GetValue<int>("OrderType", 2) == 1 ? sOrderByBillType : "");
                sOrderField += param.GetValue<int>("OrderSeq", 2) == (int)OrderSeq.Asc ? "" : " DESC,BillNo Desc";

                task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                task.AddParameter("@DateType", param.GetValue<int>("DateType", 0));
                // The fallback is the first of the month, formatted with DateTime.ToString() in
                // the server's current culture.
                task.AddParameter("@BeginDate", param.GetValue<string>("BeginDate", DateTime.Now.Date.AddDays((-DateTime.Now.Day + 1)).ToString()));
                task.AddParameter("@EndDate", param.GetValue<string>("EndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                // The request key CreatorID is bound to @OperatorID.
                task.AddParameter("@OperatorID", param.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                task.AddParameter("@InWhsID", param.GetValue<string>("InWhsID", ""));
                task.AddParameter("@OutWhsID", param.GetValue<string>("OutWhsID", ""));
                task.AddParameter("@GoodsID", param.GetValue<string>("GoodsID", ""));
                task.AddParameter("@FinanceID", param.GetValue<string>("FinanceID", ""));
                task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 1));
                task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 1));
                task.AddParameter("@LogistBillNo", param.GetValue<string>("LogistBillNo", ""));
                task.AddParameter("@LogistBillNoMatch", param.GetValue<int>("LogistBillNoMatch", 1));
                task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 1));
                task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 1));
                task.AddParameter("@ShowRed", param.GetValue<int>("ShowRed", 2));
                task.AddParameter("@WeiXin", param.GetValue<int>("WeiXin", 0));
                // Taken from the session, not from the request params, so the client cannot change
                // it.
                task.AddParameter("@UserID", SessionManager.UserID);
                task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                // The built sort text goes to the procedure as a plain string parameter.
                task.AddParameter("@OrderField", sOrderField);
                task.AddParameter("@PrintCount", param.GetValue<int>("PrintCount", -1));
                task.AddParameter("@PrintCountMatch", param.GetValue<int>("PrintCountMatch", 1));

                // The DataTable from the procedure becomes the page data returned to the grid.
                jsonData.Data = task.ExecuteProcedure("UP_OT_QueryPostBill");

                return jsonData;
            },(param,task)=>{
                var jsonData = new Galbenia.Web.Script.HashObject();

                string[] sOrderType = { "", "BillDate", "BillTypeID", "BillCode", "CreateTime", "PosTime" };
                var sOrderByBillType = (param.GetValue<int>("OrderSeq", 2) == (int)OrderSeq.Asc ? "" : " DESC") + ",BillTypeID";
                var sOrderField = sOrderType[param.GetValue<int>("OrderType", 2)] + (param.GetValue<int>("OrderType", 2) == 1 ? sOrderByBillType : "");
                sOrderField += param.GetValue<int>("OrderSeq", 2) == (int)OrderSeq.Asc ? "" : " DESC,BillNo Desc";

                task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                task.AddParameter("@DateType", param.GetValue<int>("DateType", 0));
                task.AddParameter("@BeginDate", param.GetValue<string>("BeginDate", DateTime.Now.Date.AddDays((-DateTime.Now.Day + 1)).ToString()));
                task.AddParameter("@EndDate", param.GetValue<string>("EndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                task.AddParameter("@OperatorID", param.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                task.AddParameter("@InWhsID", param.GetValue<string>("InWhsID", ""));
                task.AddParameter("@OutWhsID", param.GetValue<string>("OutWhsID", ""));
                task.AddParameter("@GoodsID", param.GetValue<string>("GoodsID", ""));
                task.AddParameter("@FinanceID", param.GetValue<string>("FinanceID", ""));
                task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 1));
                task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 1));
                task.AddParameter("@LogistBillNo", param.GetValue<string>("LogistBillNo", ""));
                task.AddParameter("@LogistBillNoMatch", param.GetValue<int>("LogistBillNoMatch", 1));
                task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 1));
                task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 1));
                task.AddParameter("@ShowRed", param.GetValue<int>("ShowRed", 2));
                task.AddParameter("@WeiXin", param.GetValue<int>("WeiXin", 0));
                task.AddParameter("@UserID", SessionManager.UserID);
                task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OrderField", sOrderField);
                task.AddParameter("@PrintCount", param.GetValue<int>("PrintCount", -1));
                task.AddParameter("@PrintCountMatch", param.GetValue<int>("PrintCountMatch", 1));

                // The same parameter set is reused so the sums cover exactly the rows the page
                // query filters.
                var dt = task.ExecuteProcedure("UP_OT_QueryPostBillSum");
                // Reads Rows[0] without checking the row count, so the sum procedure must always
                // return one row or this throws.
                jsonData["Total"] = dt.Rows[0]["Total"];
                jsonData["Privilege"] = dt.Rows[0]["Privilege"];
                jsonData["PayRecTotal"] = dt.Rows[0]["PayRecTotal"];
                jsonData["PaidTotal"] = dt.Rows[0]["PaidTotal"];
                // The ten IndexNumberDefined columns may be absent from the result. When a column
                // is missing its key is set to "", so the client always receives all ten keys.
                jsonData["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                jsonData["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                jsonData["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                jsonData["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                jsonData["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                jsonData["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                jsonData["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                jsonData["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                jsonData["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                jsonData["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";
            
                return jsonData;
            });
        }

        /// <summary>
        /// Left empty: every query parameter is bound inside the DataSource callbacks.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }
        
        protected override int GetMenuId()
        {
            // This is the same 4002 that InitializeContext passes to GetCfgLimit.
            return 4002;
        }
        /// <summary>
        /// 判断是否为试用盘
        /// </summary>
        /// <returns></returns>
        [WebMethodAttribute]
        public bool IfTrialVersion()
        {
            // Delegates to ReportUtils, so the page asks the server instead of deciding locally.
            return ReportUtils.IfTrialVersion();
        }
        /// <summary>
        /// 检查加密锁是否到期，3天内过期，弹框警告
        /// </summary>
        /// <returns></returns>
        [WebMethodAttribute]
        public bool IfWebDogOverDate()
        {
            using (var task = new Task(SessionManager.ConnectionString))
            {
                var db = new BillPostDAL { Db = task };
                // Returns true only when the remaining days equal exactly 3. Any other count,
                // including 2 or 1, returns false.
                return db.getDogRemainDays(SessionManager.DBName) == 3;
            }
        }
        /// <summary>
        /// 判断有没有修改权限,
        /// </summary>
        /// <returns>
        /// 0--可修改全部记录,1--没权限，2-只能修改自己录的记录
        /// </returns>
        [WebMethodAttribute]
        public int HasEditLimit(int menuid)
        {
            //提高运行效率
            if (SessionManager.GetLoginUser().UserId == 1) return 0;
            // Result codes: 0 means edit all, 1 means no rights, 2 means own records only. User 1
            // returns 0 first. Lacking code 1710110 returns 1.
            if (!OperatorLimit.GetLimit(1710110)) return 1;
            // Fetches the permission keys for the given menu. Any key whose text from index 5
            // onward is "11" returns 0; for example, a seven-character key ending in 11 qualifies.
            // Keys shorter than five characters would make Substring throw.
            var data = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuid });
            foreach (var a in data.Keys.ToArray())
            {
                if (a.Substring(5) == "11") return 0;
            }
            return 2;
        }

        [WebMethodAttribute]
        public int CanBeRed(int CreatorID)
        {
            // Red-reversing your own bill checks 1710210, and someone else's bill checks 1710310.
            var chgDemand = CreatorID == SessionManager.GetLoginUser().UserId ? 1710210 : 1710310;
            if (SessionManager.GetLoginUser().UserId == 1 ||
                OperatorLimit.GetLimit(chgDemand))
            {
                // Returns 0 when red reversal is allowed. Otherwise it returns 1 for the user's
                // own bill and 2 for another creator's bill, so the page can word its refusal.
                return 0;
            }
            if (CreatorID == SessionManager.GetLoginUser().UserId)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        [WebMethodAttribute]
        public bool CheckMonthProc(string BillDate)
        {
            var hasMonPrc = false;
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillDate", BillDate);
                // True only when exactly one row in Ss_MonthProc is named 本期 and has a StartDate
                // after BillDate. No match gives false. BillDate is passed as a string and
                // converted by SQL Server.
                hasMonPrc = task.ExecuteIntSQL("Select Count(1) from Ss_MonthProc Where Name='本期' and StartDate>@BillDate") == 1;
            }
            return hasMonPrc;
        }


        /// <summary>
        /// 单据还原
        /// </summary>
        /// <param name="BillType">单据类型</param>
        /// <param name="BillNo">单据号</param>
        /// <returns></returns>
        [WebMethodAttribute]
        public string doRestore(int BillType, Int64 BillNo)
        {
            //用户自定义的单据特征，用快速编辑表时，已出的单不可直接修改，用新表，单据还原时需要注意。
            const string restoreBill = @"DECLARE @sql NVARCHAR(max) SELECT @sql='IF NOT EXISTS(SELECT 1 FROM '+BillTable+'_His WHERE BillNo=@BillNo)BEGIN SELECT 1  RETURN END SET IDENTITY_INSERT '+BillTable+' ON 
                        insert into '+ BillTable + '(' + dbo.UF_OT_GetColumns(BillTable,'','')+') select ' + dbo.UF_OT_GetColumns(BillTable,'','')+' from '+BillTable+'_His where BillNo=@BillNo
                        SET IDENTITY_INSERT '+ BillTable + ' OFF  DELETE FROM '+ BillTable + '_His where BillNo=@BillNo SET IDENTITY_INSERT '+BillDetail+' ON 
                        insert into '+ BillDetail + '(' + dbo.UF_OT_GetColumns(BillDetail,'','')+') select ' + dbo.UF_OT_GetColumns(BillDetail,'','')+' from '+BillDetail+'_His where BillNo=@BillNo
                        SET IDENTITY_INSERT '+ BillDetail + ' OFF DELETE FROM '+ BillDetail + '_His where BillNo=@BillNo '
                        +CASE WHEN @BillType IN(401,402) THEN 'INSERT INTO MF_PayRecList(' + dbo.UF_OT_GetColumns('MF_PayRecList','','LID')+')SELECT ' 
                        +dbo.UF_OT_GetColumns('MF_PayRecList','','LID')+' FROM MF_PayRecList_His WHERE PayRecBillNo=@BillNo DELETE FROM MF_PayRecList_His WHERE PayRecBillNo=@BillNo ' ELSE'' END+'
                        SET IDENTITY_INSERT PD_ListTable ON  INSERT INTO PD_ListTable(' + dbo.UF_OT_GetColumns('PD_ListTable','','Order')+',[Order])SELECT '+dbo.UF_OT_GetColumns('PD_ListTable','','Order')+',[Order] FROM PD_ListTable_His 
                        WHERE BillNo=@BillNo AND BillTypeID=@BillType SET IDENTITY_INSERT PD_ListTable OFF DELETE FROM PD_ListTable_His WHERE BillNo=@BillNo AND BillTypeID=@BillType 
                        '+CASE WHEN BillSerial='' THEN '' ELSE 'SET IDENTITY_INSERT '+BillSerial+' ON   insert into '+ BillSerial + '(' + dbo.UF_OT_GetColumns(BillSerial,'','')+') select 
                        ' + dbo.UF_OT_GetColumns(BillSerial,'','')+' from '+BillSerial+'_His where BillDID IN(SELECT DID FROM '+BillDetail+' WHERE BillNo=@BillNo )
                        DELETE FROM '+BillSerial+'_His WHERE BillDID IN(SELECT DID FROM '+BillDetail+' WHERE BillNo=@BillNo ) SET IDENTITY_INSERT '+BillSerial+' OFF ' END+'SELECT 0'
                        FROM dbo.PD_BillType WHERE BillTypeID=@BillType  EXEC sp_executesql @sql, N'@BillNo DECIMAL(18,0),@BillType INT', @BillNo,@BillType";
            // restoreBill reads BillTable, BillDetail and BillSerial from the PD_BillType row for
            // @BillType and builds dynamic SQL. If no _His header row exists for the bill, it
            // selects 1 and stops. Otherwise it moves the header, detail, pay-receive list (types
            // 401 and 402 only), PD_ListTable and serial rows from their _His tables back to the
            // live tables, then selects 0.
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillType", BillType);
                task.AddParameter("@BillNo", BillNo); 
                // All moves run in one transaction, so a failure partway leaves no bill split
                // between the live and _His tables.
                task.BeginTransaction();
                try 
                {
                    int iRes = task.ExecuteIntSQL(restoreBill);
                    task.CommitTransaction();
                    // An iRes of 1 means the bill was not archived; any other value is reported as
                    // a successful restore.
                    return iRes == 1 ? "该单据未归档，无需执行还原操作" : "单据归档还原成功";
                }
                catch
                {
                    // Any exception rolls everything back and becomes a message string, so the
                    // caller never sees the exception.
                    task.RollbackTransaction();
                    return "归档还原过程中出现错误";
                }
            }
        }

        /// <summary>
        /// 查询要退款的单据金额
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        [WebMethodAttribute]
        public IResultData GetWXPayAccount(int billType,int billNo)
        {
            // Checks whether the bill has WeiXin receipts (PD_WeiXinAccounts rows with FinanceID
            // 42). With none, it returns IsSuccess true and no CustomData, and the page can go on
            // without a refund prompt.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            string sql = " select count(1) as count from PD_WeiXinAccounts where BillTypeID = @BillType and BillNo = @BillNo and FinanceID = 42 ";
                using (var task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@BillType", billType);
                    task.AddParameter("@BillNo", billNo);
                    if (Convert.ToInt32(task.ExecuteFirstRowSQL(sql)["count"])!=0)
                    {
                        // Loads the pay settings for the current profile. The embedded .p12
                        // certificate is opened with the SSLCert_Password from those settings.
                        WxPayConfig config = WxPayConfigSettings.getValue(SessionManager.GetProfile());
                        Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("D9.WXRefund.apiclient_cert.p12");
                        byte[] bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, (int)stream.Length);
                        // Builds the certificate with machine-key, exportable and persisted key
                        // storage. A wrong password or bad resource throws here, and the exception
                        // leaves the method.
                        System.Security.Cryptography.X509Certificates.X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(
                        bytes, config.SSLCert_Password,
                        System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet |
                        System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable |
                        System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);

                        stream.Close();
                        if (x509 == null)
                        {
                            result.IsSuccess = false;
                            result.CustomData = "未开通微信支付退款，操作不能继续";
                        }
                        else
                        {
                            result.IsSuccess = true;
                            // CustomData carries the question the page shows before it calls
                            // WXPayRefund.
                            result.CustomData = "该单有微信收款，是否要对微信收款金额进行退款处理？";
                        }
                    }
                    else
                    {
                        result.IsSuccess = true;
                    }
                }
            return result; 
        }

        [WebMethodAttribute]
        [Galbenia.Web.Ajax.NeedSyncProxy]
        public IResultData WXPayRefund(int billType, int billNo, string retBillCode)
        {
            IResultData resultData = new ResultData();
            // The refund runs against the red-reversed copy of the bill, not against the original
            // bill number.
            int redBillNo = getRedBillNo(billType,billNo);
            // 0 means either the bill type is unsupported or no red copy was found; both are
            // reported with the same message.
            if (redBillNo==0)
            {
                resultData.IsSuccess = false;
                resultData.CustomData = "单据退款失败，请到红冲后的单据中处理退款！";
                return resultData;
            }

            // Passes the red copy's bill number and an empty last argument to the shared refund
            // routine and returns its result unchanged.
            resultData = new D9.SysSet.WXPayRefund().Refund(billType, redBillNo, retBillCode, "");
            return resultData;
        }

        private int getRedBillNo(int billType, int billNo)
        {
            // Only bill types 201, 402, 405 and 602 map to a table. Any other type keeps the empty
            // name and returns 0.
            string billTable = string.Empty;
            switch (billType) {
                case 201:
                    billTable = "PD_SellBill";
                    break;
                case 402:
                    billTable = "MF_PayRecBill";
                    break;
                case 405:
                    billTable = "MF_FeeRecBill";
                    break;
                case 602:
                    billTable = "VS_VipChargeBill";
                    break;
            }
            if (billTable == string.Empty) {
                return 0;
            }
            // The table name comes only from the fixed switch values above. The query finds a row
            // with Red = 2 that shares its BillCode with bill @BillNo, when that bill has Red = 1.
            // With several matches, top 1 picks one without any ordering.
            string sql = string.Format(@" select top 1 tb1.billNo as redBillNo from {0} tb1
		inner join {0} tb2 on tb1.BillCode = tb2.BillCode and tb2.BillNo = @BillNo and tb2.Red = 1
		where tb1.Red = 2 ",billTable);
            
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillNo", billNo);
                DataRow dr = task.ExecuteFirstRowSQL(sql);
                // No match, or an original bill that is not Red = 1, yields 0, which WXPayRefund
                // treats as failure.
                if (dr == null)
                {
                    return 0;
                }
                else {
                    // The value goes through ToString before Convert.ToInt32, so a DBNull would
                    // become "" and throw.
                    return Convert.ToInt32(dr["redBillNo"].ToString());
                }
            }
        }

        [WebMethodAttribute]
        public void SetWXPayAccount(int billType, long billNo)
        {
            // Passes 1 as the third argument; the update itself is done in BillParentBLL.
            new BillParentBLL().SetWXPayAccount(billType, billNo, 1);
        }

        [WebMethodAttribute]
        public IHashObjectList GetWXPayLog(int billType, long billNo)
        { 
            // Returns the log list from BillParentBLL unchanged.
            return new BillParentBLL().GetWXPayLog(billType,billNo);
        }

        [WebMethodAttribute]
        public bool DeleteBill(IHashObject param) {
            BillParentBLL bll = new BillParentBLL();
            // Overwrites any OperatorID the client sent, so the deletion is always recorded
            // against the logged-in user.
            param["OperatorID"] = SessionManager.UserID;
            // Returns whatever DeleteDraftBill reports; no permission check is made here, and the
            // page uses its CanDelete flag instead.
            return bll.DeleteDraftBill(param);
        }

        protected override List<int> GetConfigModuleID()
        {
            // A single module id, 90021, is returned for this report's configuration.
            return new List<int>() { 90021 };
        }
    }
}
