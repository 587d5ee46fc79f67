/*
 * Serves the bill audit center page: paged grids of bills waiting for audit, already audited,
 * queryable audit records and bills waiting to be signed, each with a detail grid, plus web
 * methods that audit, reverse-audit or sign a single bill. Each grid is a GridSpPagerSource
 * wrapping a lambda that reads filter values from the request hash RE, adds them as parameters to
 * the supplied task and runs a stored procedure. InitializeContext builds all the non-left grids
 * into Context, while DataSource supplies the left bill list. The operator ID is always taken from
 * the login session, not from client input. Saved query plans are stored per tab by mapping the
 * tab name to its own menu ID.
 */
using System;
using System.Collections.Generic;
using D9.BLL;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using StructureMap;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;

namespace D9.Report.Draft
{
    #region 单据审核中心

    /// <summary>
    /// 单据审核中心
    /// </summary>
    public class BillAuditCenter : ReportParent
    {

        /// <summary>
        /// Registers one pager source per tab grid under a fixed Context key, so the page script
        /// must use these exact key names to find each grid.
        /// </summary>
        public override void InitializeContext()
        {
            // Splits the client height, less 160, between two stacked grids; for a returned height
            // of 900 this gives (900 - 160) / 2 = 370.
            Context["ClientHeight"] = ((Context.GetClientHeight(1000) - 160) / 2); ;
            // The connection string is read once and the same value is passed to every grid
            // builder below.
            string conString = ConnectionString();
            Context["WaitAuditDetail"] = WaitAuditDetail(conString);
            Context["AuditedGridData"] = AuditedGridData(conString);
            Context["AuditedDetail"] = AuditedDetail(conString); ;
            Context["AuditQueryGridData"] = AuditQueryGridData(conString);
            Context["AuditQueryDetail"] = AuditQueryDetail(conString); ;
            Context["WaitSignGridData"] = WatiSignGridData(conString);
            Context["WaitSignDetail"] = WaitSignDetail(conString); ;
        }

        /// <summary>
        /// The body is empty, so nothing is prepared here; each pager lambda reads its own filters
        /// from its request values when it runs.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
            
        }

        /// <summary>
        /// Fixed menu ID for the page as a whole, separate from the per-tab plan IDs that
        /// GetPageMenuID returns.
        /// </summary>
        protected override int GetMenuId()
        {
            return 4004;
        }

        protected override List<int> GetConfigModuleID()
        {
            return new List<int> { 90031 };
        }

        /// <summary>
        /// 获取最初的方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // Default plan values use the same keys the list lambdas read, so a fresh plan fills
            // their date range and match flags; BillCodeMatch is 1 here, while the lambdas pass 0
            // when the key is absent.
            IHashObject hash = new HashObject();
            hash["BillStartDate"] = Utils.getRepDate('B');
            hash["BillEndDate"] = Utils.getRepDate('E');
            hash["BillCodeMatch"] = 1;
            hash["SummaryMatch"] = 0;
            hash["DescriptionMatch"] = 0;
            return hash;
        }

        #region 方案相关

        /// <summary>
        /// Plan methods take the tab name instead of a menu ID, convert it with GetPageMenuID and
        /// hand the work to QueryPlan, so each tab keeps its own set of plans.
        /// </summary>
        [WebMethod]
        public IResultData DefaultPlan(int planID, string pageName)
        {
            var pageMenuID = GetPageMenuID(pageName);
            return new QueryPlan().DefaultPlan(planID, pageMenuID);
        }

        /// <summary>
        /// Returns the saved plans for the tab's menu ID as a table, straight from QueryPlan.
        /// </summary>
        [WebMethod]
        public DataTable GetQueryPlan(string pageName)
        {
            var pageMenuID = GetPageMenuID(pageName);
            return new QueryPlan().GetQueryPlan(pageMenuID);
        }

        /// <summary>
        /// Saves the current filter hash under planName for the tab, so the keys in param must
        /// match those the tab's lambda reads.
        /// </summary>
        [WebMethod]
        public IResultData AddPlan(IHashObject param, string pageName, string planName)
        {
            var pageMenuID = GetPageMenuID(pageName);
            return new QueryPlan().AddPlan(param, planName, pageMenuID);
        }

        /// <summary>
        /// 方案页面menuid对应表
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        private int GetPageMenuID(string pageName)
        {
            // Starts at the WaitAudit ID, so any name not matched below, including null, which a
            // string switch matches to no case, falls back to 99999; for example "Foo" shares
            // plans with WaitAudit.
            var menuId = 99999;
            switch (pageName)
            {
                case "WaitAudit":
                    menuId = 99999;
                    break;
                case "Audited":
                    menuId = 99998;
                    break;
                case "AuditQuery":
                    menuId = 99997;
                    break;
                case "WaitSign":
                    menuId = 99996;
                    break;
            }
            return menuId;
        }

        #endregion


        #region 审核相关

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData AuditBill(IHashObject param)
        {
            // Runs UP_PD_AuditBill and turns its return code into a success flag plus a message
            // for the client.
            IResultData re = new ResultData();
            int result = 0;
            // The using block disposes the task as soon as the procedure returns; the message
            // mapping below works only on the integer result.
            using (Task task = new Task(ConnectionString()))
            {
                // Missing keys become 0 or an empty string, so an absent BillStepID reaches the
                // procedure as 0.
                task.AddParameter("@BillStepID", param.GetValue<int>("BillStepID", 0));
                task.AddParameter("@AuditResult", param.GetValue<int>("AuditResult", 0));
                task.AddParameter("@Explain", param.GetValue<string>("Explain", string.Empty));
                // The operator is the logged-in user, so a client cannot audit under another
                // user's ID.
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsAudit", param.GetValue<int>("IsAudit", 0));
                // The procedure's return value, not a result set, decides the outcome handled
                // below.
                result = task.ExecuteReturnValueProcedure("UP_PD_AuditBill");
            }
            var msg = string.Empty;
            // IsAudit of 0 labels the action as reverse audit, any other value as audit; the same
            // value is passed to the procedure as @IsAudit above.
            var actionStr = param.GetValue<int>("IsAudit", 0)==0 ? "反审核" : "审核";
            // Codes -1 to -6 map to fixed failure reasons such as a missing step, an already
            // completed step, a wrong bill state, an earlier step that must be approved first, or
            // a bill already posted or confirmed; any other nonzero code leaves msg empty.
            switch (result)
            {
                case 0:
                    msg = actionStr+"成功";
                    break;
                case -1:
                    msg = "当前审核步骤不存在，不能进行审核操作";
                    break;
                case -2:
                    msg = "当前审核步骤已经完成审核，无需再次审核";
                    break;
                case -3:
                    msg = "当前单据状态不为待审核，无法进行审核操作";
                    break;
                case -4:
                    msg = "当前审核步骤之前存在需要顺序审批的步骤，无法进行审核操作";
                    break;
                case -5:
                    msg = "当前单据已经过账完成，不能进行反审核操作";
                    break;
                case -6:
                    msg = "当前订单已经确认生效，不能进行反审核操作";
                    break;
                default:
                    break;
            }
            // Only a return code of exactly 0 counts as success, so an unmapped positive code
            // fails with an empty message.
            re.IsSuccess = result == 0;
            re.CustomData = msg;
            return re;
        }

        /// <summary>
        /// 单据签收
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData SignBill(IHashObject param)
        {
            IResultData re = new ResultData();
            int result = 0;
            // Signing needs only the bill number and type; no operator ID is added to the
            // parameters here.
            using (Task task = new Task(ConnectionString()))
            {
                // BillNo is read as an int with 0 when missing, so a bill number must fit in an
                // int.
                task.AddParameter("@BillNo", param.GetValue<int>("BillNo", 0));
                task.AddParameter("@BillTypeID", param.GetValue<int>("BillTypeID", 0));
                result = task.ExecuteReturnValueProcedure("UP_PD_SignBill");
            }
            var msg = string.Empty;
            // 0 means signed, -1 means auditing is not yet complete and -2 means the bill has no
            // audit records; other codes fail with an empty message.
            switch (result)
            {
                case 0:
                    msg = "签收成功";
                    break;
                case -1:
                    msg = "当前单据还未审核完成，不能进行签收操作";
                    break;
                case -2:
                    msg = "当前单据无审核相关记录，不能进行签收操作";
                    break;
                default:
                    break;
            }
            re.IsSuccess = result == 0;
            re.CustomData = msg;
            return re;
        }

        #endregion

        #region 左侧单据列表

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    // The date range defaults to the 'B' and 'E' values of Utils.getRepDate, the
                    // same defaults GetSysPlan puts into a new plan.
                    task.AddParameter("@BeginDate", RE.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", RE.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    // ID filters are passed as strings with an empty string when missing, so the
                    // procedure receives every filter even when the user set none.
                    task.AddParameter("@BillTypeID", RE.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@CreatorID", RE.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@DeptID", RE.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", RE.GetValue<string>("ElyID", ""));
                    task.AddParameter("@BillCode", RE.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", RE.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", RE.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", RE.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", RE.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", RE.GetValue<int>("DescriptionMatch", 0));
                    // False here and true in AuditedGridData is the only parameter difference
                    // between the pending and audited bill lists.
                    task.AddParameter("@IsAudited", false);
                    // The procedure also receives the current user, so the list can depend on who
                    // is logged in.
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillList");
                    return re;
                }
                );
        }

        #endregion

        #region 待审核

        /// <summary>
        /// 待审核明细
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource WaitAuditDetail(string conString)
        {
            // Detail rows for the bill picked in the pending list, keyed by BillNo and BillTypeID,
            // both read as ints with 0 when missing.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillNo", RE.GetValue<int>("BillNo", 0));
                    task.AddParameter("@BillTypeID", RE.GetValue<int>("BillTypeID", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    // The four detail grids all call UP_PD_AuditBillDetail and differ only in
                    // these two values: IsMy true with IsAudited 0 here, true with 1 for audited,
                    // and false with 2 for both audit query and wait sign.
                    task.AddParameter("@IsMy", true);
                    task.AddParameter("@IsAudited", 0);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillDetail");
                    return re;
                }
                );
        }
        #endregion

        #region 已审核
        /// <summary>
        /// 已审核列表
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource AuditedGridData(string conString)
        {
            // Same parameters and procedure as DataSource, but with @IsAudited true.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", RE.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", RE.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    task.AddParameter("@BillTypeID", RE.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@CreatorID", RE.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@DeptID", RE.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", RE.GetValue<string>("ElyID", ""));
                    task.AddParameter("@BillCode", RE.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", RE.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", RE.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", RE.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", RE.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", RE.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@IsAudited", true);
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillList");
                    return re;
                }
                );
        }

        /// <summary>
        /// 已审核明细
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource AuditedDetail(string conString)
        {
            // Audited detail: same shape as WaitAuditDetail but with @IsAudited 1.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillNo", RE.GetValue<int>("BillNo", 0));
                    task.AddParameter("@BillTypeID", RE.GetValue<int>("BillTypeID", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    task.AddParameter("@IsMy", true);
                    task.AddParameter("@IsAudited", 1);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillDetail");
                    return re;
                }
                );
        }
        #endregion

        #region 审核查询
        /// <summary>
        /// 审核查询列表
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource AuditQueryGridData(string conString)
        {
            // Audit query list uses its own procedure, UP_PD_AuditBillQuery, and adds partner,
            // warehouse, signer and sign status filters, but passes no @IsAudited flag.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", RE.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", RE.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    task.AddParameter("@BillTypeID", RE.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@CreatorID", RE.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@BTypeID", RE.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@WhsID", RE.GetValue<string>("WhsID", ""));
                    task.AddParameter("@DeptID", RE.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", RE.GetValue<string>("ElyID", ""));
                    task.AddParameter("@SignerID", RE.GetValue<string>("SignerID", ""));
                    task.AddParameter("@SignStatus", RE.GetValue<string>("SignStatus", ""));
                    task.AddParameter("@BillCode", RE.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", RE.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", RE.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", RE.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", RE.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", RE.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillQuery");
                    return re;
                }
                );
        }

        /// <summary>
        /// 审核查询明细
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource AuditQueryDetail(string conString)
        {
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillNo", RE.GetValue<int>("BillNo", 0));
                    task.AddParameter("@BillTypeID", RE.GetValue<int>("BillTypeID", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    // IsMy false with IsAudited 2, the same pair WaitSignDetail passes, so these
                    // two detail grids send identical parameters for the same bill.
                    task.AddParameter("@IsMy", false);
                    task.AddParameter("@IsAudited", 2);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillDetail");
                    return re;
                }
                );
        }
        #endregion

        #region 待签收
        /// <summary>
        /// 待签收单据列表
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource WatiSignGridData(string conString)
        {
            // Wait sign list: runs UP_PD_WaitSignList with the same filters as the audit query
            // minus signer and sign status, then adds a Sign button column to the result.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", RE.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", RE.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    task.AddParameter("@BillTypeID", RE.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@CreatorID", RE.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@BTypeID", RE.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@WhsID", RE.GetValue<string>("WhsID", ""));
                    task.AddParameter("@DeptID", RE.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", RE.GetValue<string>("ElyID", ""));
                    task.AddParameter("@BillCode", RE.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", RE.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", RE.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", RE.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", RE.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", RE.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    DataTable originData = new DataTable();
                    originData = task.ExecuteProcedure("UP_PD_WaitSignList");
                    // The Sign column is added after the procedure returns, so the procedure does
                    // not have to supply it; adding it twice to one table would throw, which
                    // cannot happen here because each call gets a fresh table.
                    DataColumn col = new DataColumn("Sign", typeof(string));
                    originData.Columns.Add(col);
                    IHashObject secend = new HashObject();
                    secend["SignButton"] = "签收";
                    // The button markup is built once and the same string is written into every
                    // row, so every row shows an identical sign button.
                    var buttonColumn = ReportUtils.CreateButtonColumn(secend);
                    // An empty result still gets the Sign column and simply has no rows to fill.
                    foreach (DataRow row in originData.Rows)
                    {
                        row["Sign"] = buttonColumn;
                    }
                    re.IsSuccess = true;
                    re.Data = originData;
                    return re;
                }
                );
        }

        /// <summary>
        /// 待签收明细
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public IPagerDataSource WaitSignDetail(string conString)
        {
            // Detail for the bill picked in the wait sign list, read from UP_PD_AuditBillDetail
            // with the same values AuditQueryDetail uses.
            return new GridSpPagerSource(pageParams,
                (RE, task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", RE.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", RE.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillNo", RE.GetValue<int>("BillNo", 0));
                    task.AddParameter("@BillTypeID", RE.GetValue<int>("BillTypeID", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    task.AddParameter("@IsMy", false);
                    task.AddParameter("@IsAudited", 2);
                    re.IsSuccess = true;
                    re.Data = task.ExecuteProcedure("UP_PD_AuditBillDetail");
                    return re;
                }
                );
        }
        #endregion
    }
    #endregion
}
