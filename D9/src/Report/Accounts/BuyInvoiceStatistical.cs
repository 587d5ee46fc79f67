/*
 * Serves a purchase invoice statistics grid and its totals header from two stored procedures that
 * receive the same date, bill type, customer, manual, red-flag, history and operator filters. Only
 * the grid call also gets paging and ordering. Both calls run only once the request carries
 * "ClickFlag". BindLimit adds permission flags for two related invoice pages, and GetSysPlan
 * supplies defaults for the current month.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using Galbenia.Web.Ajax;
using System.Data;
using D9.BLL.Login;

namespace D9.Report.Accounts
{
    /// <summary>
    /// 采购发票统计
    /// </summary>
    [NeedLogin]
    public class BuyInvoiceStatistical : ReportParent
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeContext()
        {

        }

        protected override void BindLimit()
        {
            base.BindLimit();
            // Separate flags for two related invoice pages, each looked up by its own permission
            // id.
            base.Context["BuyInvoiceMLimit"] = OperatorLimit.GetLimit(1621710);
            base.Context["BuyInvoiceQueryMLimit"] = OperatorLimit.GetLimit(1621910);
        }

        protected override int GetMenuId()
        {
            return 3545;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            
            return new GridSpPagerSource(this.pageParams,
                new ContinueFirstCheck((param, task) =>
                {   //一次
                    // Returns true only once the request carries "ClickFlag".
                    return param.ContainsKey("ClickFlag");
                }),
                new QueryFun<IResultData>((param, task) =>
                {
                    //表格
                    IResultData data = ObjectFactory.GetInstance<IResultData>();

                    //执行超时时间  
                    task.CommandTimeout = 1500;
                    // Page number and page size default to 1 and 15 when the client sends none.
                    task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                    // The default begin date is the first of the month: on the 17th, AddDays(-17 +
                    // 1) moves back 16 days to the 1st. Dates are sent as strings, so the defaults
                    // use DateTime.ToString in the current culture.
                    task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BillType", param.GetValue<int>("BillType", 0));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    // The sort column and the direction are separate parameters; the direction
                    // defaults to 0.
                    task.AddParameter("@orderType1", param.GetValue<string>("OrderType1", "BTypeCode"));
                    task.AddParameter("@OrderSeq1", param.GetValue<int>("OrderSeq1", 0));
                    // The bool filter is sent to the procedure as 1 or 0.
                    task.AddParameter("@IsManual", param.GetValue<bool>("IsManual", false) ? 1 : 0);
                    task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    data.Data = task.ExecuteProcedure("UP_PD_QueryBuyInvoiceStatistical");
                    return data;
                }),
                new QueryFun<IHashObject>((param, task) =>
                {
                    //表格汇总
                    DataTable head = null;
                    IHashObject ho = new HashObject();
                    //执行超时时间  
                    task.CommandTimeout = 1500;
                    // These filters must stay in step with the grid call above, or the header
                    // totals will not match the listed rows.
                    task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BillType", param.GetValue<int>("BillType", 0));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@IsManual", param.GetValue<bool>("IsManual", false) ? 1 : 0);
                    task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    head = task.ExecuteProcedure("UP_PD_BuyInvoiceStatisticalSum");
                    // No totals row leaves the header hash empty.
                    if (head != null && head.Rows.Count > 0)
                    {
                        ho["Total"] = head.Rows[0]["Total"];
                        ho["NoInvoiceTotal"] = head.Rows[0]["NoInvoiceTotal"];
                        // Manual mode returns the BillTotal2 and UserTotal2 columns; otherwise it
                        // returns BillTotal1, UserTotal1 and OutInvoiceTotal.
                        if (param.GetValue<bool>("IsManual", false) == true)
                        {//人工
                            ho["BillTotal2"] = head.Rows[0]["BillTotal2"];
                            ho["UserTotal2"] = head.Rows[0]["UserTotal2"];
                        }
                        else
                        {
                            ho["BillTotal1"] = head.Rows[0]["BillTotal1"];
                            ho["UserTotal1"] = head.Rows[0]["UserTotal1"];
                            ho["OutInvoiceTotal"] = head.Rows[0]["OutInvoiceTotal"];
                        }
                    }
                    return ho;
                }));
        }

        public override void InitializeQuery(Task task)
        {

        }

        public override IHashObject GetSysPlan()
        {
            IHashObject sys = new HashObject();
            sys["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Unlike the DataSource fallbacks, this end date keeps the current time of day.
            sys["BillEndDate"] = DateTime.Now;
            sys["CollectType1"] = 1;
            sys["BillType"] = 0;
            sys["Layer2"] = 6;
            sys["OrderType1"] = "BTypeCode";
            sys["OrderSeq1"] = (int)OrderSeq.Asc;
            return sys;
        }
    }
}
