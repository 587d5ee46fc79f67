/*
 * Drives a paged list of purchase invoices, which can be opened directly with its query panel or
 * from another view that passes its own parameter hash under "InParams". The presence of that hash
 * changes the page in several places: the query panel is hidden, bill dates, history flag, bill
 * number, bill type and customer are taken from it, and ordering is fixed to BillCode. DataSource
 * runs UP_MF_BuyInvoiceM once, returns its first table as the grid and stores the totals row in
 * the shared parameter hash, which the header query then reads back. Delete removes an invoice
 * only while its IsDraft flag is true. User id 1 skips every permission lookup.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Interface.Model;
using D9.BLL;
using D9.BLL.Login;
using Galbenia.Web.Ajax;
using System.Data;
using StructureMap;

namespace D9.Report.Accounts
{
    /// <summary>
    /// 采购发票余额报表
    /// </summary>
    [NeedLogin]
    public class BuyInvoiceM : ReportParent
    {
        /// <summary>
        /// Key under which a calling view passes its own parameter hash; every check of drill-down
        /// mode in this class tests for this key.
        /// </summary>
        private const string InParamName = "InParams";
        /// <summary>
        /// View permission id; its string form is also the key used to read the result of the limit
        /// lookup.
        /// </summary>
        private const int JurID = 1611110;

        public override void InitializeContext()
        {
            base.Context["Title"] = FormCaption();
            // The query panel is shown only when no outside parameters were passed in.
            base.Context["IsShowQuery"] = !pageParams.ContainsKey(InParamName);
        }

        /// <summary>
        /// The 9999 values match the fallbacks DataSource uses for the same filters, and 9999 is
        /// also the bill type it sends when several bill types arrive together. The invoice date
        /// range runs from the first of the current month to today, so on the 17th it covers the
        /// 1st through the 17th.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            IHashObject plan = new HashObject();
            plan["InvoiceBillCodeMatch"] = 0;
            plan["InvoiceMode"] = 9999;
            plan["InvoiceCodeMatch"] = 0;
            plan["InvoiceType"] = 9999;
            plan["CheckStt"] = 9999;
            plan["BillType"] = 9999;
            plan["BillCodeMatch"] = 0;
            plan["Order"] = "BillCode";
            plan["OrderSeq"] = (int)OrderSeq.Asc;
            plan["InvoiceStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            plan["InvoiceEndDate"] = DateTime.Now.Date;

            return plan;
        }
        
        protected override void BindLimit()
        {
            base.BindLimit();
            // The cast assumes base.BindLimit has already put a hash under "Limits"; the three
            // flags are written into it and the hash is stored again.
            IHashObject limits = (IHashObject)Context["Limits"];

            //绑定权限
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["View"] = true;
                Context["Edit"] = true;
                Context["Delete"] = true;
            }
            else
            {
                int[] keys = { 
                             JurID,
                             1611111,
                             1611112 };
                // One lookup for all three ids; the result hash is indexed by each id as a string.
                IHashObject buyLimits = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, keys);
                Context["View"] = Convert.ToBoolean(buyLimits[JurID.ToString()]);
                Context["Edit"] = Convert.ToBoolean(buyLimits["1611111"]);
                Context["Delete"] = Convert.ToBoolean(buyLimits["1611112"]);
            }
            limits["View"] = Context["View"];
            limits["Edit"] = Context["Edit"];
            limits["Delete"] = Context["Delete"];
            Context["Limits"] = limits;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams,
                new ContinueFirstCheck((param, task) =>
                {
                    // Returns true only in drill-down mode, that is, when the caller supplied
                    // InParams.
                    return param.ContainsKey(InParamName);
                }),
                new QueryFun<IResultData>((param, task) =>
                {
                    IResultData dt = ObjectFactory.GetInstance<IResultData>();
                    IHashObject inParams = GetInParams(param);
                    bool fromOtherView = param.ContainsKey(InParamName);
                    //单据状态
                    int billType = 0, inBtypeId = 0;
                    string btypeId = inParams.GetValue<string>("BillTypeID", string.Empty);
                    string bcode = inParams.GetValue<string>("BTypeID", string.Empty), p = string.Empty;
                    if (!string.IsNullOrWhiteSpace(btypeId))
                    {
                        // A single id such as "3" becomes 3, while a list such as "3,5" becomes
                        // 9999. A non-zero result overrides the BillType filter sent as @BillType.
                        billType = btypeId.Contains(",") ? 9999 : Convert.ToInt32(btypeId);
                    }
                    //客户ID
                    if (!string.IsNullOrWhiteSpace(bcode))
                    {
                        // The customer id from InParams must be numeric; Convert.ToInt32 throws on
                        // any other text.
                        inBtypeId = Convert.ToInt32(bcode);
                    }
                    //排序
                    if (fromOtherView == false)
                    { //从汇总情况过来的不用排序
                        string type = param.GetValue<string>("Order", string.Empty);
                        // With Order "BillCode" and OrderSeq Desc this gives "BillCode Desc".
                        // Ascending gives "BillCode " with a trailing space, and an empty Order
                        // gives a single space.
                        string seq = (param.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc) && !string.IsNullOrWhiteSpace(type) ? "Desc" : string.Empty;
                        p = string.Format("{0} {1}", type, seq);
                    }
                    //发票日期
                    DateTime? st = param.GetValue<DateTime?>("InvoiceStartDate"),
                        et = param.GetValue<DateTime?>("InvoiceEndDate"),
                        stb = fromOtherView ? inParams.GetValue<DateTime?>("BillStartDate") : param.GetValue<DateTime?>("BillStartDate"),
                        etb = fromOtherView ? inParams.GetValue<DateTime?>("BillEndDate") : param.GetValue<DateTime?>("BillEndDate");
                    // Each bound is normalised only when present; a missing bound stays null and
                    // is passed to the procedure as null.
                    if (st.HasValue) st = Utils.GetStartDate(st.Value);
                    if (et.HasValue) et = Utils.GetEndDate(et.Value);
                    if (stb.HasValue) stb = Utils.GetStartDate(stb.Value);
                    if (etb.HasValue) etb = Utils.GetEndDate(etb.Value);

                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@InvoiceStartDate", st);
                    task.AddParameter("@InvoiceEndDate", et);
                    // The raw BTypeID filter from the page is sent here, while @InBTypeID carries
                    // the numeric customer id parsed from InParams.
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@InvoiceBillCodeMatch", param.GetValue<int>("InvoiceBillCodeMatch", 0));
                    task.AddParameter("@InvoiceBillCode", param.GetValue<string>("InvoiceBillCode", string.Empty));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@InvoiceMode", param.GetValue<int>("InvoiceMode", 9999));
                    task.AddParameter("@InvoiceCodeMatch", param.GetValue<int>("InvoiceCodeMatch", 0));
                    task.AddParameter("@InvoiceCode", param.GetValue<string>("InvoiceCode", string.Empty));
                    task.AddParameter("@InvoiceType", param.GetValue<int>("InvoiceType", 9999));
                    task.AddParameter("@CheckStt", param.GetValue<int>("CheckStt", 9999));
                    task.AddParameter("@BillStartDate", stb);
                    task.AddParameter("@BillEndDate", etb);
                    task.AddParameter("@BillType", billType != 0 ? billType : param.GetValue<int>("BillType", 9999));
                    task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@BillCode", param.GetValue<string>("BillCode", string.Empty));
                    // Drill-down ignores any user ordering and always sorts by BillCode.
                    task.AddParameter("@OrderStr", fromOtherView ? " BillCode " : p);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@IsHistory", fromOtherView ? inParams.GetValue<bool>("IsHistory", false) : param.GetValue<bool>("IsHistory", false));
                    // Only a caller's InParams can supply a bill number; otherwise 0 is sent.
                    task.AddParameter("@BillNo", inParams.GetValue<int>("BillNo", 0));
                    task.AddParameter("@InBTypeID", inBtypeId);
                    
                    // The procedure must return at least two tables: the page rows first and the
                    // totals row second.
                    DataTable[] dts = task.ExecuteProcedureEx("UP_MF_BuyInvoiceM");
                    dt.Data = dts[0];
                   
                    //合计
                    var sum = dts[1].Rows.Count > 0 ? dts[1].Rows[0][0] : null;
                    param["TotalSum"] = sum;
                    param["TaxTotal"] = dts[1].Rows.Count > 0 ? dts[1].Rows[0][1] : null;

                    return dt;
                }),
                new QueryFun<IHashObject>((param, task) =>
                {
                    IHashObject header = new HashObject();
                    // Reads the totals the grid query left in the same parameter hash, with 0 as
                    // the fallback.
                    header["InvoiceTotal"] = param.GetValue<decimal>("TotalSum", 0);
                    header["TaxTotal"] = param.GetValue<decimal>("TaxTotal", 0);
                    return header;
                }));
        }

        public override void InitializeQuery(Task task)
        {
            
        }

        protected override int GetMenuId()
        {
            return 3544;
        }

        private string FormCaption()
        {
            // A title passed in through InParams replaces the default caption.
            return GetInParams(pageParams).GetValue<string>("Title", "采购发票管理");
        }

        #region Web Method
        /// <summary>
        /// 删除未审核的发票
        /// </summary>
        [WebMethod]
        public IResultData Delete(IHashObject obj)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.IsSuccess = false;
            // User id 1 skips the delete permission check; everyone else needs id 1611112 granted.
            if (SessionManager.GetLoginUser().UserId != 1)
            {
                IHashObject delLimits = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, new int[] { 1611112 });
                if (!Convert.ToBoolean(delLimits["1611112"]))
                {
                    result.CustomData = "没有删除权限";
                    return result;
                }
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                int sbillno = obj.GetValue<int>("BillNo", 0);
                task.AddParameter("@BillNo", sbillno);
                // Reads the draft flag first, so only unapproved invoices reach the delete
                // statements.
                DataRow flag = task.ExecuteFirstRowSQL(queryDraftSttSql);
                // Deletion goes ahead only when the row exists, the flag is not NULL, and it
                // converts to true.
                if (flag != null && flag[0] != System.DBNull.Value && Convert.ToBoolean(flag[0]))
                {
                    try
                    {
                        task.AddParameter("@BillNo", sbillno);
                        task.ExecuteNonQuerySQL(invoiceDeleteSql);
                        result.IsSuccess = true;
                    }
                    catch
                    {
                        // Any exception from the delete batch leaves IsSuccess false and returns
                        // this message instead.
                        result.CustomData = "删除失败";
                    }
                }
                else
                {
                    // A missing row or a NULL flag reports that the invoice does not exist; a
                    // false flag reports that it is approved.
                    result.CustomData = (flag == null || flag[0] == System.DBNull.Value) ? "该发票不存在" : "该发票已审核，不能删除";
                }
            }
            return result;
        }
        #endregion

        #region 访问者
        /// <summary>
        /// Removes the bill, detail and content rows that share one BillNo, in that order, as one
        /// batch.
        /// </summary>
        private string invoiceDeleteSql = @"DELETE FROM MF_PchInvoiceBill WHERE BillNo = @BillNo;
                                            DELETE FROM MF_PchInvoiceDetail WHERE BillNo = @BillNo;
                                            DELETE FROM MF_PchInvoiceContent WHERE BillNo = @BillNo;";

        private string queryDraftSttSql = @"SELECT IsDraft FROM MF_PchInvoiceBill WHERE BillNo = @BillNo";
        #endregion

        #region 返回方法

        /// <summary>
        /// 获取外围传入的参数
        /// </summary>
        public static IHashObject GetInParams(IHashObject param)
        {
            // Returns an empty hash when the key is absent, so callers can read it with GetValue
            // and defaults without checking for null.
            IHashObject outHo = new HashObject();
            if (param.ContainsKey(InParamName))
                outHo = param.GetValue<IHashObject>(InParamName);
            return outHo;
        }
        #endregion
      
        /// <summary>
        /// 判断是否由查看权限
        /// </summary>
        [WebMethod]
        public bool GetJurLimit()
        {
            // User id 1 always passes; other users get the single-id lookup on the view
            // permission.
            bool m = false;
            if(SessionManager.GetLoginUser().UserId == 1)
            {
                m = true;
            }
            else
            {
                m = OperatorLimit.GetLimit(JurID);
            }
            return m;
        }
    }
}
