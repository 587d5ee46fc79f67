/*
 * Sale invoice management report: InitializeContext and GetSysPlan prepare the page title, the
 * query-panel visibility and the default filters, and BindLimit resolves view, edit and delete
 * rights. DataSource hands GridSpPagerSource three delegates that share the query param: the list
 * delegate runs UP_MF_SaleInvoiceM and stores the invoice and tax totals back into param, and the
 * summary delegate reads them from there. When pageParams carries an InParams hash (see
 * GetInParams), bill dates, bill type and sort order come from it instead of the query panel.
 * Delete removes a draft invoice after checking rights and draft state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;

namespace D9.Report.Accounts
{
    /// <summary>
    /// 销售发票管理
    /// </summary>
    [NeedLogin]
    public class SaleInvoiceM : ReportParent
    {
        // 作业模块参数至
        private const string InParamName = "InParams";
        //权限编号
        private const int JurID = 1611010;

        /// <summary>
        /// 初始化Context
        /// </summary>
        public override void InitializeContext()
        {
            // FormCaption prefers a title passed inside InParams over the fixed default caption.
            Context[ReportKey.Title] = FormCaption();
            // When the page is opened with an InParams entry the query panel is hidden; without it
            // the panel is shown.
            Context["IsShowQuery"] = !pageParams.ContainsKey(InParamName);
        }

        /// <summary>
        /// 初始化查询参数
        /// </summary>
        /// <returns>返回初始化参数</returns>
        public override IHashObject GetSysPlan()
        {
            // Match modes default to 0 and the mode, type, check-state and bill-type filters to
            // 9999, the same values the list delegate falls back to when a key is missing.
            IHashObject param = new HashObject();
            param[QueryKeys.InvoiceBillCodeMatch] = 0;
            param[QueryKeys.InvoiceMode] = 9999;
            param[QueryKeys.InvoiceCodeMatch] = 0;
            param[QueryKeys.InvoiceType] = 9999;
            param[QueryKeys.CheckStt] = 9999;
            param[QueryKeys.BillType] = 9999;
            param[QueryKeys.BillCodeMatch] = 0;
            param["Order"] = "BillCode";
            // Ascending with field BillCode becomes the order expression "BillCode " in the list
            // delegate; only OrderSeq.Desc adds "Desc".
            param["OrderSeq"] = (int)OrderSeq.Asc;
            // The invoice range runs from the first of the current month to today; run on the
            // 17th, it covers the 1st through the 17th.
            param["InvoiceStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            param["InvoiceEndDate"] = DateTime.Now.Date;
            return param;
        }

     
        /// <summary>
        /// 重写权限绑定数据
        /// </summary>
        protected override void BindLimit()
        {
            // The base call runs first because it supplies the Context["Limits"] hash that is cast
            // and filled below.
            base.BindLimit();
            var limit = (IHashObject)Context["Limits"];
            // User ID 1 gets view, edit and delete without any limit lookup.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context[LimitKey.View] = true;
                Context[LimitKey.Edit] = true;
                Context[LimitKey.Delete] = true;
            }
            else
            {

                // One lookup fetches all three rights; the result is keyed by the ID as a string,
                // so JurID + "" gives "1611010", matching the literal keys used for the other two.
                int[] limits = { JurID, 1611011, 1611012 };
                var tempLimit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, limits);
                Context[LimitKey.View] = Convert.ToBoolean(tempLimit[JurID + ""]);
                Context[LimitKey.Edit] = Convert.ToBoolean(tempLimit["1611011"]);
                Context[LimitKey.Delete] = Convert.ToBoolean(tempLimit["1611012"]);
            }
            // The three flags are copied into the limits hash as well and stored back under
            // ReportKey.Limits, so the flat Context keys and the hash agree.
            limit[LimitKey.View] = Context[LimitKey.View];
            limit[LimitKey.Edit] = Context[LimitKey.Edit];
            limit[LimitKey.Delete] = Context[LimitKey.Delete];
            Context[ReportKey.Limits] = limit;
        }

        /// <summary>
        /// 数据源
        /// </summary>
        /// <param name="conString">数据库连接字符串</param>
        /// <returns>返回数据源</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The first delegate tells the pager whether to bind a new sort value, the second runs
            // the list query, and the third builds the summary from the totals the second left in
            // param.
            return new GridSpPagerSource(pageParams,
                (param, task) =>
                {
                    // True only when the page was opened with InParams.
                    return param.ContainsKey(InParamName);
                },//第一次需要绑定新的排序值
                (param, task) =>
                {
                    IResultData returnData = ObjectFactory.GetInstance<IResultData>();
                    // GetInParams gives an empty hash when InParams is absent, so the inParams
                    // lookups below need no null check.
                    IHashObject inParams = GetInParams(param);
                    var fromWork = param.ContainsKey(InParamName);
                    var billTypeVal = 0;
                    var elyIdVal = 0;
                    string billTypeStr = inParams.GetValue<string>(QueryKeys.BillTypeID, string.Empty);
                    string elyIdStr = inParams.GetValue<string>(QueryKeys.BTypeID, string.Empty);
                    string orderExpress = string.Empty;
                    if (!string.IsNullOrWhiteSpace(billTypeStr))
                    {
                        // A list such as "201,202" collapses to 9999, a single value such as "201"
                        // is parsed to 201, and a blank value leaves 0 so @BillType falls back to
                        // the panel's BillType.
                        billTypeVal = billTypeStr.Contains(",") ? 9999 : Convert.ToInt32(billTypeStr);
                    }
                    if (!string.IsNullOrWhiteSpace(elyIdStr))
                    {
                        // Taken from the BTypeID entry of InParams and sent as @InBTypeID; blank
                        // gives 0, and non-numeric text makes Convert.ToInt32 throw
                        // FormatException.
                        elyIdVal = Convert.ToInt32(elyIdStr);
                    }
                    // Only panel-driven queries build an order expression; from InParams the order
                    // is fixed to " BillCode " when parameters are added.
                    if (!fromWork)
                    {
                        var fieldName = param.GetValue<string>("Order", string.Empty);
                        // Example: Order "InvoiceCode" with OrderSeq.Desc gives "InvoiceCode
                        // Desc"; ascending gives "InvoiceCode " and an empty field name gives " ".
                        var ordering = param.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(fieldName) ? "Desc" : string.Empty;
                        orderExpress = string.Format("{0} {1}", fieldName, ordering);
                    }
                    var invoiceStartDate = param.GetValue<DateTime?>(QueryKeys.InvoiceStartDate);
                    var invoiceEndDate = param.GetValue<DateTime?>(QueryKeys.InvoiceEndDate);
                    // Bill dates come from InParams when opened from another module and from the
                    // panel otherwise, while invoice dates always come from the panel.
                    var billStartDate = fromWork ? inParams.GetValue<DateTime?>(QueryKeys.BillStartDate) : param.GetValue<DateTime?>(QueryKeys.BillStartDate);
                    var billEndDate = fromWork ? inParams.GetValue<DateTime?>(QueryKeys.BillEndDate) : param.GetValue<DateTime?>(QueryKeys.BillEndDate);
                    // Each bound passes through Utils.GetStartDate or GetEndDate only when
                    // present, so an empty bound stays null.
                    if (invoiceStartDate.HasValue)
                    {
                        invoiceStartDate = Utils.GetStartDate(invoiceStartDate.Value);
                    }
                    if (invoiceEndDate.HasValue)
                    {
                        invoiceEndDate = Utils.GetEndDate(invoiceEndDate.Value);
                    }
                    if (billStartDate.HasValue)
                    {
                        billStartDate = Utils.GetStartDate(billStartDate.Value);
                    }
                    if (billEndDate.HasValue)
                    {
                        billEndDate = Utils.GetEndDate(billEndDate.Value);
                    }
                    // Paging defaults to page 1 with 15 rows when the pager sends no values.
                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@InvoiceStartDate", invoiceStartDate);
                    task.AddParameter("@InvoiceEndDate", invoiceEndDate);
                    // @BTypeID always comes from the panel; the InParams value travels separately
                    // as @InBTypeID.
                    task.AddParameter("@BTypeID", param.GetValue<string>(QueryKeys.BTypeID, string.Empty));
                    task.AddParameter("@InvoiceBillCodeMatch", param.GetValue<int>(QueryKeys.InvoiceBillCodeMatch, 0));
                    task.AddParameter("@InvoiceBillCode", param.GetValue<string>(QueryKeys.InvoiceBillCode, string.Empty));
                    task.AddParameter("@ElyID", param.GetValue<string>(QueryKeys.ElyID, string.Empty));
                    task.AddParameter("@InvoiceMode", param.GetValue<int>(QueryKeys.InvoiceMode, 9999));
                    task.AddParameter("@InvoiceCodeMatch", param.GetValue<int>(QueryKeys.InvoiceCodeMatch, 0));
                    task.AddParameter("@InvoiceCode", param.GetValue<string>(QueryKeys.InvoiceCode, string.Empty));
                    task.AddParameter("@InvoiceType", param.GetValue<int>(QueryKeys.InvoiceType, 9999));
                    task.AddParameter("@CheckStt", param.GetValue<int>(QueryKeys.CheckStt, 9999));
                    task.AddParameter("@BillStartDate", billStartDate);
                    task.AddParameter("@BillEndDate", billEndDate);
                    // A nonzero bill type from InParams overrides the panel's BillType.
                    task.AddParameter("@BillType", billTypeVal != 0 ? billTypeVal : param.GetValue<int>(QueryKeys.BillType, 9999));
                    task.AddParameter("@BillCodeMatch", param.GetValue<int>(QueryKeys.BillCodeMatch, 0));
                    task.AddParameter("@BillCode", param.GetValue<string>(QueryKeys.BillCode, string.Empty));
                    task.AddParameter("@OrderStr", fromWork ? " BillCode " : orderExpress);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@IsHistory", fromWork ? inParams.GetValue<bool>(QueryKeys.IsHistory, false) : param.GetValue<bool>(QueryKeys.IsHistory, false));
                    // BillNo is read only from InParams and is 0 when the page is opened normally.
                    task.AddParameter("@BillNo", inParams.GetValue<int>("BillNo", 0));
                    task.AddParameter("@InBTypeID", elyIdVal);
                    // The procedure returns two tables: the page of rows, then a totals row whose
                    // first two columns are the invoice total and the tax total.
                    var data = task.ExecuteProcedureEx("UP_MF_SaleInvoiceM");
                    returnData.Data = data[0];
                    // With no totals row both totals are stored as null; the values go into param
                    // so the summary delegate can read them.
                    object totalSumValue = data[1].Rows.Count > 0 ? data[1].Rows[0][0] : null;
                    param[QueryKeys.TotalSum] = totalSumValue;
                    param[QueryKeys.TaxTotal] = data[1].Rows.Count > 0 ? data[1].Rows[0][1] : null;
                    return returnData;
                },//查询列表
                (param, task) =>
                {
                    IHashObject returnData = new HashObject();
                    // Reads the totals the list delegate stored in this same param; a key the list
                    // delegate has not set gives 0.
                    returnData[QueryKeys.InvoiceTotal] = param.GetValue<decimal>(QueryKeys.TotalSum, 0);
                    returnData[QueryKeys.TaxTotal] = param.GetValue<decimal>(QueryKeys.TaxTotal, 0);
                    return returnData;
                });//获取统计列表
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="task">任务</param>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// 获取菜单编号
        /// </summary>
        /// <returns>菜单编号</returns>
        protected override int GetMenuId()
        {
            return 3541;
        }

        /// <summary>
        /// 删除发票
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData Delete(IHashObject obj)
        {
            // The result starts as a failure, and each early return explains why in CustomData.
            IResultData returnData = ObjectFactory.GetInstance<IResultData>();
            returnData.IsSuccess = false;
            // Same rule as the Delete flag in BindLimit: user ID 1, or limit 1611012.
            if (SessionManager.GetLoginUser().UserId != 1 && !OperatorLimit.GetLimit(1611012))
            {
                returnData.CustomData = "没有删除权限";
                return returnData;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                int billNo = obj.GetValue<int>("BillNo", 0);
                task.AddParameter("@BillNo", billNo);
                // Reads IsDraft of the invoice header to decide whether it can be deleted.
                DataRow draftSttRow = task.ExecuteFirstRowSQL(queryDraftSttSql);
                // No row or a null IsDraft gives the "not found" message, IsDraft false gives the
                // "already checked" message, and only a true IsDraft goes on to delete.
                if (draftSttRow == null || draftSttRow[0] == DBNull.Value || !Convert.ToBoolean(draftSttRow[0]))
                {
                    returnData.CustomData = draftSttRow == null || draftSttRow[0] == DBNull.Value ? "该发票不存在" : "该发票已审核，不能删除";
                    return returnData;
                }
                try
                {
                    // @BillNo is bound again for the delete batch, as it was for the draft query.
                    task.AddParameter("@BillNo", billNo);
                    // One batch deletes the header, detail and content rows of the BillNo; any
                    // exception is caught and reported as a generic failure with IsSuccess left
                    // false.
                    task.ExecuteNonQuerySQL(invoiceDeleteSql);
                    returnData.IsSuccess = true;
                }
                catch
                {
                    returnData.CustomData = "删除失败";
                }
            }
            return returnData;
        }
        /// <summary>
        /// 设置标题
        /// </summary>
        /// <returns></returns>
        private string FormCaption()
        {
            // Takes the title from InParams when one is passed, otherwise the fixed caption.
            return GetInParams(pageParams).GetValue<string>(ReportKey.Title, "销售发票管理");
        }

        /// <summary>
        /// 获取作业传参数
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>返回作业传参数</returns>
        public static IHashObject GetInParams(IHashObject param)
        {
            // An empty hash is the default, so callers get a usable object whether or not InParams
            // was passed.
            IHashObject inParams = new HashObject();
            if (param.ContainsKey(InParamName))
            {
                inParams = param.GetValue<IHashObject>(InParamName);
            }
            return inParams;
        }

        /// <summary>
        /// 数据权限
        /// </summary>
        [WebMethod]
        public bool GetJurLimit()
        {
            // User ID 1 always passes; everyone else needs JurID, the same right that sets the
            // View flag in BindLimit.
            bool result = false;
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                result = true;
            }
            else
            {
                result = OperatorLimit.GetLimit(JurID);
            }
            return result;
        }

        /// <summary>
        /// 字段删除发票
        /// </summary>
        private string invoiceDeleteSql = @"DELETE FROM MF_SellInvoiceBill WHERE BillNo = @BillNo;
                                            DELETE FROM MF_SellInvoiceDetail WHERE BillNo = @BillNo;
                                            DELETE FROM MF_SellInvoiceContent WHERE BillNo = @BillNo;";
        /// <summary>
        /// 查询发票是否已经存在
        /// </summary>
        private string queryDraftSttSql = "SELECT IsDraft FROM MF_SellInvoiceBill WHERE BillNo = @BillNo";
    }
}
