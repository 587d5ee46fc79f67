/*
 * Serves a page that lists unposted (draft) bills and lets the user delete or post selected ones.
 * DataSource hands the grid two delegates that send the same filters to one stored procedure for
 * the page rows and another for the totals row. DeleteMulBill and MulPostBill loop over the
 * selected bills and run each through an edit or post limit and CheckAudit before calling the bill
 * layer. After posting, they collect VIP card rows and online-shop order numbers for the client
 * and an external order API. Every database call opens its own connection from
 * SessionManager.ConnectionString, and the operator always comes from the session login user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Login;
using D9.BLL.Report;
using D9.BLL.SysSet;
using D9.DAL.Bill;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using System.Collections.Concurrent;
using StructureMap;

namespace D9.Report.Draft
{
    /// <summary>
    /// 作废单据
    /// </summary>
    [NeedLogin]
    public class DraftBill : ReportParent
    {
        #region 页面初始化等
        /// <summary>
        /// Runs IniForm, then publishes AllowQueryHisData to the page; the flag falls back to false
        /// when the config key has no value.
        /// </summary>
        public override void InitializeContext()
        {
            IniForm();
            this.Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false);
        }

        private void IniForm()
        {
            this.Context["Today"] = DateTime.Today.ToString("yyy-MM-dd");
            this.Context["UserID"] = SessionManager.GetLoginUser().UserId;
            // Bill deletion is offered to user id 1 and to any operator who holds limit 1712110.
            this.Context["IsCanDeleteBill"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1712110);
        }
        #endregion

        #region 数据源等
        /// <summary>
        /// Both delegates below add an identical parameter set. A filter added to only one of them
        /// would make the page rows and the totals row describe different sets of bills.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(this.pageParams, (param, task) =>
            {
                IResultData resultData = ObjectFactory.GetInstance<IResultData>();

                // Paging defaults to page 1 with 15 rows when the client sends no values.
                task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));

                // Default begin date is the first day of the current month. On the 17th,
                // AddDays(-17 + 1) steps back 16 days to the 1st. Both default dates are passed as
                // strings in the current culture's format.
                task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                // Each id filter missing from the request is sent as an empty string.
                task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                task.AddParameter("@InWhsID", param.GetValue<string>("InWhsID", ""));
                task.AddParameter("@OutWhsID", param.GetValue<string>("OutWhsID", ""));
                task.AddParameter("@GoodsID", param.GetValue<string>("GoodsID", ""));
                task.AddParameter("@FinanceID", param.GetValue<string>("FinanceID", ""));

                task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                // Every match-mode flag defaults to 1 here, while GetSysPlan saves FullNameMatch,
                // SummaryMatch and DescriptionMatch as 0, so a plan and a bare request can search
                // differently.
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

                task.AddParameter("@AuditStatus", param.GetValue<string>("AuditStatus", ""));
                // Sort column defaults to 0 and direction to 1; GetSysPlan stores direction 2.
                task.AddParameter("@OrderType1", param.GetValue<int>("orderType1", 0));
                task.AddParameter("@OrderSeq1", param.GetValue<int>("orderSeq1", 1));

                // UserID is read from the session login, not from the request parameters.
                task.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                // PrintCount defaults to -1 when the client does not filter on print count.
                task.AddParameter("@PrintCount", param.GetValue<int>("PrintCount", -1));
                task.AddParameter("@PrintCountMatch", param.GetValue<int>("PrintCountMatch", 1));

                // The page rows are returned as the procedure's DataTable in resultData.Data.
                resultData.Data = task.ExecuteProcedure("UP_OT_QueryDraftBill");

                return resultData;
            }, (param, task) =>
             {
                 // Totals delegate: it returns a hash of column totals instead of rows, built from
                 // the first row of the sum procedure.
                 IHashObject sumres = new HashObject();
                 task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                 task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));

                 task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                 task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                 task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                 task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                 task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                 task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                 task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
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

                 task.AddParameter("@AuditStatus", param.GetValue<string>("AuditStatus", ""));
                 task.AddParameter("@OrderType1", param.GetValue<int>("orderType1", 0));
                 task.AddParameter("@OrderSeq1", param.GetValue<int>("orderSeq1", 1));

                 task.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
                 task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                 task.AddParameter("@PrintCount", param.GetValue<int>("PrintCount", -1));
                 task.AddParameter("@PrintCountMatch", param.GetValue<int>("PrintCountMatch", 1));

                 // Rows[0] needs the sum procedure to return at least one row; an empty table
                 // would throw here.
                 DataTable dt = task.ExecuteProcedure("UP_OT_QueryDraftBillSum");
                 sumres["Total"] = dt.Rows[0]["SumTotal"];
                 sumres["Privilege"] = dt.Rows[0]["SumPrivilege"];
                 // The ten IndexNumberDefined totals are optional columns. A missing column is
                 // stored as an empty string, so the client always receives all ten keys.
                 sumres["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                 sumres["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                 sumres["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                 sumres["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                 sumres["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                 sumres["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                 sumres["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                 sumres["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                 sumres["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                 sumres["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";
                 return sumres;
             });
        }

        /// <summary>
        /// Adds nothing, because each delegate in DataSource sets all of its own parameters.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }
        #endregion

        /// <summary>
        /// 是否试用模式
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IfTrialVersion()
        {
            // The answer comes straight from ReportUtils.IfTrialVersion.
            bool bMode = ReportUtils.IfTrialVersion();
            return bMode;
        }

        [WebMethod]
        public bool IfWebDogOverDate()
        {
            // True only when the remaining-days value returned for the session database equals
            // exactly 3.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                BillPostDAL dal = new BillPostDAL { Db = task };
                return dal.getDogRemainDays(SessionManager.DBName) == 3;
            }
        }

        [WebMethod]
        public bool DeleteDraftBill(IHashObject param)
        {
            // OperatorID is overwritten with the session user before the bill layer deletes the
            // bill. No edit-limit, existence or audit check runs on this path, unlike DeleteBill.
            BillParentBLL bll = new BillParentBLL();
            param["OperatorID"] = SessionManager.UserID;
            return bll.DeleteDraftBill(param);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject DeleteMulBill(IList param)
        {
            // The aggregate starts as a success. Each failed bill appends "BillName:message" and
            // sets IsSuccess false, and later bills are still processed. Bills deleted earlier in
            // the loop stay deleted, because no transaction spans the loop.
            IHashObject res = new HashObject();
            res["IsSuccess"] = true;
            res["Msg"] = "";
            foreach (IHashObject o in param)
            {
                IHashObject delRes = new HashObject();
                // Bills that no longer exist in their table are skipped silently and do not change
                // the aggregate result.
                if (this.CheckBillExists(o))
                {
                    delRes = this.DeleteBill(o);
                    if (!delRes.GetValue<bool>("IsSuccess", false))
                    {
                        // The separator is added only when Msg already has text. The first failure
                        // gives "A:x", and a second gives "A:x\nB:y".
                        res["Msg"] += (res.GetValue<string>("Msg", "") == "" ? "" : "\n") + o.GetValue<string>("BillName") + ":" + delRes.GetValue<string>("Msg", "");
                        res["IsSuccess"] = delRes["IsSuccess"];
                    }
                }
            }
            return res;
        }

        public IHashObject DeleteBill(IHashObject param)
        {
            IHashObject res = new HashObject();
            // useType 0 asks CheckAudit whether deletion is allowed. The check queries the
            // database even when the limit test below then fails.
            string msg = this.CheckAudit(param.GetValue<long>("BillNo", 0), param.GetValue<int>("BillTypeID", 0), 0);
            // The limit test is checked first, so its message wins over the audit message when
            // both would refuse.
            if (!this.GetBillEditLimit(param.GetValue<int>("MenuID", 0)))
            {
                res["Msg"] = string.Format("没有【{0}】对应单据类型的编辑权限，不能删除该单据！", param.GetValue<string>("BillCode", ""));
                res["IsSuccess"] = false;
            }
            else if (msg != null)
            {
                res["Msg"] = string.Format("单据【{0}】{1}", param.GetValue<string>("BillCode", ""), msg);
                res["IsSuccess"] = false;
            }
            else
            {
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    BillParentBLL billBll = new BillParentBLL();
                    // As in DeleteDraftBill, the operator is always the session user, whatever the
                    // client sent.
                    param["OperatorID"] = SessionManager.UserID;
                    if (billBll.DeleteDraftBill(param))
                        res["IsSuccess"] = true;
                    else
                    {
                        res["Msg"] = string.Format("单据【{0}】删除失败！", param.GetValue<string>("BillCode", ""));
                        res["IsSuccess"] = false;
                    }
                }
            }
            return res;
        }

        #region 批量过账
        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject MulPostBill(IList param)
        {
            // These two lists collect online-shop order numbers from successful posts: sales bills
            // (201) in sendVchCodes and sales returns (202) in backVchCodes. They are sent to the
            // external API once, after the loop.
            List<string> sendVchCodes = new List<string>();
            List<string> backVchCodes = new List<string>();
            IHashObject res = new HashObject();
            res["IsSuccess"] = true;
            res["Msg"] = "";
            IHashObjectList list = new HashObjectList();

            foreach (IHashObject o in param)
            {
                IResultData postRes = new ResultData();
                // An exception is turned into a failed result carrying a "msg" entry, so one bad
                // bill does not stop the rest of the batch.
                try
                {
                    postRes = this.PostBill(o);
                }
                catch (Exception ex)
                {
                    postRes.IsSuccess = false;
                    IHashObject errMsg = new HashObject();
                    errMsg["msg"] = string.Format("单据【{0}】过账过程中发生异常：{1}", o["BillCode"], ex.Message);
                    postRes.CustomData = errMsg;
                }
                if (!postRes.IsSuccess)
                {
                    // Every failed result read here is expected to carry an IHashObject in
                    // CustomData with a "msg" key, as PostBill and the catch above both produce.
                    string msg = ((IHashObject)postRes.CustomData).GetValue<string>("msg", "");
                    // A full-width "！" is appended unless the message already ends with one. For
                    // example, message "x" for bill A gives "A:x！".
                    res["Msg"] += (res.GetValue<string>("Msg", "") == "" ? "" : "\n") + o.GetValue<string>("BillName") + ":" + msg + (msg.EndsWith("！") ? string.Empty : "！");
                    res["IsSuccess"] = postRes.IsSuccess;
                }
                else
                {
                    // For posted bills of types 201, 202 and 600 with a VIP card, the card's row
                    // is gathered into listBillVip for the client.
                    IHashObject billVip = this.GetBillVip(o);
                    if (billVip != null)
                    {
                        list.Add(billVip);
                    }
                }

                //网店单据过账后记录对应的网店单号
                if (postRes.IsSuccess && this.CheckIsOS(Convert.ToInt64(o["BillNo"]), Convert.ToInt32(o["BillTypeID"])))
                {
                    string osBillNo = "";
                    using (var db = new DbHelper(SessionManager.ConnectionString))
                    {
                        db.AddParameter("@BillNO", o["BillNo"]);
                        db.AddParameter("@BillTypeID", o["BillTypeID"]);
                        IHashObject osRow = db.SelectFirstRow("SELECT OSBillNo FROM dbo.OS_BillRelation WHERE BillNo=@billNo AND BillTypeID=@BillTypeID");
                        if (osRow != null)
                            osBillNo = osRow["OSBillNo"].ToString();
                    }
                    // When no relation row exists, osBillNo stays empty and the bill adds nothing
                    // to either list.
                    if (osBillNo == "")
                    {
                    }
                    else if (o["BillTypeID"].ToString() == "201")
                    {
                        sendVchCodes.Add(osBillNo);
                    }
                    else if (o["BillTypeID"].ToString() == "202")
                    {
                        backVchCodes.Add(osBillNo);
                    }
                }
            }

            // The external order API is called at most once per batch, and only when at least one
            // online-shop number was collected.
            if (backVchCodes.Count > 0 || sendVchCodes.Count > 0)
            {
                EShopOrderPost OsOrder = new EShopOrderPost();
                EShopOrderPostEntity OsOrderEntity = new EShopOrderPostEntity();
                // Both fields start empty, so a type with no numbers is sent as "". Each number is
                // followed by a comma, so ["A","B"] becomes "A,B,".
                OsOrderEntity.sendVchCodes = "";
                OsOrderEntity.backVchCodes = "";
                foreach (var o in sendVchCodes)
                {
                    OsOrderEntity.sendVchCodes = string.Format("{0}{1},", OsOrderEntity.sendVchCodes, o.ToString());
                }
                foreach (var o in backVchCodes)
                {
                    OsOrderEntity.backVchCodes = string.Format("{0}{1},", OsOrderEntity.backVchCodes, o.ToString());
                }
                // The API call's outcome is not read, so it never changes IsSuccess or Msg.
                OsOrder.CallAPI(OsOrderEntity);
            }
            // listBillVip is always set, as an empty list when no posted bill had a VIP card.
            res["listBillVip"] = list;
            return res;
        }

        /// <summary>
        /// 是否网店单据
        /// </summary>
        /// <param name="BillNo"></param>
        /// <param name="BillTypeID"></param>
        /// <returns></returns>
        private bool CheckIsOS(long BillNo, int BillTypeID)
        {
            // Only types 201 and 202 can be online-shop bills. Type 201 is read from PD_SellBill
            // and 202 from PD_SellRetBill, and the result is true only when ISOS casts to 1.
            if (BillTypeID != 201 && BillTypeID != 202)
                return false;
            string billTable = BillTypeID == 201 ? "PD_SellBill" : "PD_SellRetBill";
            using (var db = new DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@BillNo", BillNo);
                return db.ExecuteIntSQL(string.Format("SELECT CAST(ISOS AS INT) FROM {0} WHERE BillNo=@BillNo", billTable)) == 1;
            }
        }

        #region 单据过账
        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IResultData PostBill(IHashObject param)
        {
            // Follows the same path as DeleteBill but for posting. The audit check runs with
            // useType 1, the post limit replaces the edit limit, and failures carry their text in
            // CustomData["msg"].
            IResultData resultData = new ResultData();
            IHashObject msg = new HashObject();
            string checkMsg = this.CheckAudit(param.GetValue<long>("BillNo", 0), param.GetValue<int>("BillTypeID", 0), 1);
            if (!this.GetBillPostLimit(param.GetValue<int>("MenuID", 0)))
            {
                msg["msg"] = string.Format("没有【{0}】对应单据类型的过账权限，不能过账该单据", param.GetValue<string>("BillCode", ""));
                resultData.CustomData = msg;
                resultData.IsSuccess = false;
            }
            else if (checkMsg != null)
            {
                msg["msg"] = string.Format("单据【{0}】{1}", param.GetValue<string>("BillCode", ""), checkMsg);
                resultData.CustomData = msg;
                resultData.IsSuccess = false;
            }
            else
            {
                // When both checks pass, the result is whatever the bill-type handler returns.
                resultData = this.BatchPostBill(param.GetValue<long>("BillNo", 0), param.GetValue<int>("BillTypeID", 0));
            }
            return resultData;
        }
        #endregion

        /// <summary>
        /// 批量过账
        /// </summary>
        /// <param name="BillNo"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData BatchPostBill(long BillNo, int BillType)
        {
            // The handler is resolved by the BillType enum name of the integer. A value the enum
            // does not define gives its digits as the name.
            return ObjectFactory.GetNamedInstance<IBillCs>(((D9.Model.Bill.BillType)BillType).ToString()).BatchPostBill(BillNo);
        }
        #endregion

        #region 审核状态是否允许作废
        /// <summary>
        /// 审核状态是否允许作废
        /// </summary>
        /// <param name="BillNo"></param>
        /// <param name="BillType"></param>
        /// <param name="useType">要判断的作废动作： 0 作废 1 过账</param>
        /// <returns>如果为null说明允许作废，否则不允许</returns>
        [WebMethod]
        public string CheckAudit(long BillNo, int BillType, int useType)
        {
            // This bill type returns null (allowed) at once, with no database reads.
            if (BillType == (int)ReportBillType.借出在建)
            {
                ///单独处理
                return null;
            }
            IHashObjectList auditSetList;
            string sqlWhere;
            using (var task = new Task(SessionManager.ConnectionString))
            {
                // Loads the enabled audit setup for the bill type, with its steps and reasons.
                // Only whether any row exists is used below, to decide whether audit status
                // matters.
                string sql =
                    @"SELECT s.ID AS AuditSetID, s.SignElyID, s.SpecElyID, s.Range, sd.ID AS SetDID, sd.StepName, sd.Type, sd.Level, sd.ElyID, sd.StepID, sd.AuditType, r.ItemsID, r.Value FROM dbo.SS_AuditSet s INNER JOIN dbo.SS_AuditSetDetail sd ON s.ID = sd.SetID INNER JOIN
                            SS_AuditStepReason r ON sd.ID = r.SetDID WHERE s.IfUse = 1 AND s.BillTypeID = @BillType ";
                task.AddParameter("@BillType", BillType);
                auditSetList = task.Select(sql);
            }
            // Builds a query at runtime. The bill's table name is read from PD_BillType, then the
            // status columns are selected from that table, with @BillNo passed in as a parameter.
            sqlWhere =
                @"declare @sql nvarchar(1000)=''
                    Select @sql += 'select isnull(AuditStatus,0) as AuditStatus,IsDraft,Red from '+BillTable +' where BillNo = @BillNo ' from PD_BillType where BillTypeID=@BillType
                    EXEC sp_executesql @sql,N'@BillNo bigint',@BillNo ";

            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillType", BillType);
                task.AddParameter("@BillNo", BillNo);
                DataRow result = task.ExecuteFirstRowSQL(sqlWhere);
                // A null AuditStatus is returned as 0 through isnull in the query.
                int auditStatus = Convert.ToInt32(result["AuditStatus"]);
                int isDraft = Convert.ToInt32(result["IsDraft"]);
                int red = Convert.ToInt32(result["Red"]);
                // A bill with IsDraft 0 and Red 0 is refused with the same message for both
                // useType values, before any audit rule is consulted.
                if (isDraft == 0 && red == 0)
                {
                    return "该单据为过账状态不允许删除单据！";
                }
                // When the bill type has no enabled audit setup, any draft bill is allowed and the
                // method falls through to null.
                if (auditSetList != null && auditSetList.Count > 0)
                {
                    if (useType == 0)
                    {
                        // Deletion is allowed for initial, failed-audit, modified-by-creator and
                        // passed-without-audit states; every other status is refused.
                        if ((auditStatus == (int)AuditStatus.Inital) || (auditStatus == (int)AuditStatus.FailWithAudit) || (auditStatus == (int)AuditStatus.录单人已修改) || (auditStatus == (int)AuditStatus.PassWithoutAudit))
                        {
                            return null;
                        }
                        else
                        {
                            return "该单据的审核状态不允许删除单据！";
                        }
                    }
                    else
                    {
                        // Posting is allowed only for initial, failed-audit and failed-re-audit
                        // states.
                        if ((auditStatus == (int)AuditStatus.Inital) || (auditStatus == (int)AuditStatus.FailWithAudit) || (auditStatus == (int)AuditStatus.复审不通过))
                        {
                            return null;
                        }
                        else
                        {
                            return "该单据的审核状态不允许过账单据！";
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region 检查单据是否存在
        /// <summary>
        /// Uses the same table lookup as CheckAudit, but counts matching rows. It returns true when
        /// at least one row has the given BillNo.
        /// </summary>
        private bool CheckBillExists(IHashObject param)
        {
            int billNo = param.GetValue<int>("BillNo", 0);
            int billType = param.GetValue<int>("BillTypeID", 0);

            string sql = @" declare @sql nvarchar(1000)=''
                            Select @sql += 'select count(1) as count from '+BillTable +' where BillNo = @BillNo ' from PD_BillType where BillTypeID=@BillType
                            EXEC sp_executesql @sql,N'@BillNo bigint',@BillNo ";
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillType", billType);
                task.AddParameter("@BillNo", billNo);
                var dr = task.ExecuteFirstRowSQL(sql);
                return Convert.ToInt32(dr["count"]) != 0;
            }
        }
        #endregion

        /// <summary>
        /// 获取菜单id
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            // This menu id is also what BindLimit passes to GetCfgLimit.
            return 4001;
        }

        #region 模块权限
        /// <summary>
        /// 截取模块权限
        /// </summary>
        protected override void BindLimit()
        {
            // Base limits are bound first, then the page adds the modify-others-bill flag and this
            // menu's config permission.
            base.BindLimit();

            this.Context["ModifyOtherBill"] = OperatorLimit.GetLimit((int)LimitID.单据编辑.修改他人单据数据);
            // 判断当前操作员是否有当前菜单的系统配置权限
            this.Context["CfgLimit"] = OperatorLimit.GetCfgLimit(this.GetMenuId());
        }
        #endregion

        #region 方案初始化
        /// <summary>
        /// Builds the default query plan. The begin date is midnight on the 1st and the end is the
        /// current moment, so on the 17th at 14:30 the range is the 1st 00:00 to the 17th 14:30.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject param = new HashObject();
            param["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            param["BillEndDate"] = DateTime.Now;
            param["BillTypeID"] = "";
            param["BillCodeMatch"] = 1;
            param["FullNameMatch"] = 0;
            param["UserCodeMatch"] = 1;
            param["LogistBillNoMatch"] = 1;
            param["SummaryMatch"] = 0;
            param["DescriptionMatch"] = 0;
            param["DateType"] = 0;
            param["orderType1"] = 0;
            param["orderSeq1"] = 2;
            // A null AuditStatus leaves the audit filter unset in the saved plan.
            param["AuditStatus"] = null;
            return param;
        }
        #endregion

        #region 获取单据会员信息
        /// <summary>
        /// GetBillVip runs these three queries in this order: the bill table name, then the VIP
        /// card id from that table, then the card's details. The {0} in the second query is filled
        /// with the table name.
        /// </summary>
        private string queryBillTableSql = @"SELECT BillTypeID, BillTable FROM dbo.PD_BillType WHERE BillTypeID = @BillTypeID";
        private string queryVipCardIDSql = @"SELECT VipCardID FROM dbo.{0} WHERE BillNo = @BillNo AND IsDraft = 0 AND VipCardID > 0";
        private string queryVipCardInfoSql = @"SELECT VipCardID, TotalMoney, CentBalance FROM dbo.VS_VipCard WHERE VipCardID = @VipCardID";

        /// <summary>
        /// 获取单据会员信息
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        private IHashObject GetBillVip(IHashObject bill)
        {
            int billType = bill.GetValue<int>("BillTypeID");
            // Only bill types 201, 202 and 600 can carry a VIP card here; every other type returns
            // null without touching the database.
            if (!new int[] { 201, 202, 600 }.Contains(billType))// 不是这几张单据
            {
                return null;
            }
            IHashObject resultRow = null;
            using (var db = new DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@BillTypeID", bill["BillTypeID"]);
                IHashObject queryBillTableResult = db.SelectFirstRow(queryBillTableSql);
                if (queryBillTableResult == null)// 没查到单据对应的表名
                {
                    return resultRow;
                }
                db.AddParameter("@BillNo", bill["BillNo"]);
                // The card id is read only from a posted row (IsDraft 0) with VipCardID above 0. A
                // draft bill or one without a card returns null.
                IHashObject queryVipCardIDSqlResult = db.SelectFirstRow(string.Format(queryVipCardIDSql,
                    queryBillTableResult["BillTable"]));
                if (queryVipCardIDSqlResult == null)// 单据中没有会员信息
                {
                    return resultRow;
                }
                db.AddParameter("@VipCardID", queryVipCardIDSqlResult["VipCardID"]);
                // The card row holds VipCardID, TotalMoney and CentBalance, and BillType is added
                // to it so the client can tell which kind of bill produced it.
                resultRow = db.SelectFirstRow(queryVipCardInfoSql);
                if (resultRow != null)
                {
                    resultRow["BillType"] = billType;
                }
            }
            return resultRow;
        }
        #endregion

        /// <summary>
        /// 重写获取模块id
        /// </summary>
        /// <returns></returns>
        protected override List<int> GetConfigModuleID()
        {
            // This page reports a single configuration module id, 90011.
            return new List<int>() { 90011 };
        }
    }
}
