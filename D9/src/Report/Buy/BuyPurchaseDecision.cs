/*
 * Runs the purchase decision report and saves purchase bills from it. DataSource hands the grid
 * pager two callbacks. One pages rows from UP_PD_BuyPurchaseDecision. The other gets totals from
 * UP_PD_BuyPurchaseDecisionSum with the same filters and rounds each sum to two decimals. Save
 * passes a bill and its details straight to the report's BuyPchBillBLL instance. Initialize puts
 * the CostText flag in Context before base initialization runs, and InitializeContext adds the
 * configured property captions.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using System;
using D9.BLL.Report.Buy;
using System.Collections;
using Galbenia.Task;
using System.Data;
using StructureMap;
using D9.Interface.Model;
using D9.BLL.Login;
using D9.BLL.Report;
using D9.BLL.SysSet;
using D9.DAL;
using D9.Common;


namespace D9.Report.Buy
{
    public class BuyPurchaseDecision : ReportParent
    {
        public override IPagerDataSource DataSource(string conString)
        {
            // Only two callbacks are passed here, page query then summary, with no condition
            // callback of the kind the invoice report uses.
            return new GridSpPagerSource(pageParams,
                   (queryParam, task) =>
                   {
                       // EndTime is read as a yyyy-MM-dd string, today by default, and extended
                       // with 23:59:59, so rows from anywhere in the last day fall inside the
                       // range. A value Convert.ToDateTime cannot read makes the call throw.
                       var cruDate = Convert.ToDateTime(queryParam.GetValue<string>("EndTime", DateTime.Now.Date.ToString("yyyy-MM-dd")).ToString() + " 23:59:59");
                       var result = ObjectFactory.GetInstance<IResultData>();
                       task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                       task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                       // StratTime, spelled this way in both the request key and the parameter, is
                       // read as a DateTime and defaults to today at midnight. Together with the
                       // EndTime fallback, the default range is the current day.
                       task.AddParameter("@StratTime", queryParam.GetValue<DateTime>("StratTime",DateTime.Now.Date));
                       task.AddParameter("@EndTime", cruDate);
                       // Id filters fall back to empty strings. Each text filter below is paired
                       // with an integer Match flag that falls back to 0.
                       task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID",""));//往来单位比选
                       task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID",""));
                       task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID",""));
                       task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2",""));
                       task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID",""));
                       task.AddParameter("@GoodsTypeID", queryParam.GetValue<int>("GoodsTypeID",0));//商品类型
                       task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo",""));
                       task.AddParameter("@GoodsNoMatch", queryParam.GetValue<int>("GoodsNoMatch",0));
                       task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", ""));
                       task.AddParameter("@GoodsNameMatch", queryParam.GetValue<int>("GoodsNameMatch",0));
                       task.AddParameter("@Model", queryParam.GetValue<string>("Model",""));
                       task.AddParameter("@ModelMatch", queryParam.GetValue<int>("ModelMatch",0));
                       task.AddParameter("@GoodsAbbName", queryParam.GetValue<string>("GoodsAbbName", ""));
                       task.AddParameter("@AbbNameMatch", queryParam.GetValue<int>("AbbNameMatch",0));
                       task.AddParameter("@Brand", queryParam.GetValue<string>("Brand", ""));
                       task.AddParameter("@BrandMatch", queryParam.GetValue<int>("BrandMatch",0));
                       task.AddParameter("@Spec", queryParam.GetValue<string>("Spec", ""));

                       task.AddParameter("@SpecMatch", queryParam.GetValue<int>("SpecMatch",0));
                       // PlannedDay, Privilege and ActualType fall back to 0 when absent.
                       task.AddParameter("@PlannedDay", queryParam.GetValue<int>("PlannedDay",0));
                       task.AddParameter("@Privilege", queryParam.GetValue<int>("Privilege",0));
                       task.AddParameter("@ActualType", queryParam.GetValue<int>("ActualType",0));
                       // The operator id comes from the session rather than from the request.
                       task.AddParameter("@OperatorID", SessionManager.UserID);
                       DataTable dt = task.ExecuteProcedure("UP_PD_BuyPurchaseDecision");
                       result.Data = dt;
                       return result;
                   },
                   (queryParam, task) =>
                   {
                       // Summary callback. It builds the same parameter list as the page query,
                       // PageNo and PageSize included, and must be kept in step with it so the
                       // totals describe the same filter.
                       IHashObject obj = new HashObject();
                       task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                       task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                       task.AddParameter("@StratTime", queryParam.GetValue<DateTime>("StratTime", DateTime.Now.Date));
                       // Same end-of-day extension of EndTime as in the page query, done inline.
                       task.AddParameter("@EndTime", Convert.ToDateTime(queryParam.GetValue<string>("EndTime", DateTime.Now.Date.ToString("yyyy-MM-dd")).ToString() + " 23:59:59"));
                       task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", ""));//往来单位比选
                       task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", ""));
                       task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", ""));
                       task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2", ""));
                       task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", ""));
                       task.AddParameter("@GoodsTypeID", queryParam.GetValue<int>("GoodsTypeID", 0));//商品类型
                       task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo", ""));
                       task.AddParameter("@GoodsNoMatch", queryParam.GetValue<int>("GoodsNoMatch", 0));
                       task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", ""));
                       task.AddParameter("@GoodsNameMatch", queryParam.GetValue<int>("GoodsNameMatch", 0));
                       task.AddParameter("@Model", queryParam.GetValue<string>("Model", ""));
                       task.AddParameter("@ModelMatch", queryParam.GetValue<int>("ModelMatch", 0));
                       task.AddParameter("@GoodsAbbName", queryParam.GetValue<string>("GoodsAbbName", ""));
                       task.AddParameter("@AbbNameMatch", queryParam.GetValue<int>("AbbNameMatch", 0));
                       task.AddParameter("@Brand", queryParam.GetValue<string>("Brand", ""));
                       task.AddParameter("@BrandMatch", queryParam.GetValue<int>("BrandMatch", 0));
                       task.AddParameter("@Spec", queryParam.GetValue<string>("Spec", ""));
                       task.AddParameter("@SpecMatch", queryParam.GetValue<int>("SpecMatch", 0));
                       task.AddParameter("@PlannedDay", queryParam.GetValue<int>("PlannedDay", 0));
                       task.AddParameter("@Privilege", queryParam.GetValue<int>("Privilege", 0));
                       task.AddParameter("@ActualType", queryParam.GetValue<int>("ActualType", 0));
                       task.AddParameter("@OperatorID", SessionManager.UserID);
                       DataTable dt = task.ExecuteProcedure("UP_PD_BuyPurchaseDecisionSum");
                       // When the sum procedure returns no table or no rows, the hash goes back
                       // empty.
                       if (dt != null && dt.Rows.Count > 0)
                       {
                           // A DBNull cell prints as an empty string, so empty sums are written
                           // back into the row as 0. Without this, the N2 formatting below would
                           // yield an empty string and decimal.Parse would fail on it.
                           dt.Rows[0]["LowerBoundSUM"] = string.IsNullOrEmpty(dt.Rows[0]["LowerBoundSUM"].ToString()) ? 0 : dt.Rows[0]["LowerBoundSUM"];
                           dt.Rows[0]["UpperBoundSUM"] = string.IsNullOrEmpty(dt.Rows[0]["UpperBoundSUM"].ToString()) ? 0 : dt.Rows[0]["UpperBoundSUM"];
                           dt.Rows[0]["QtySUM"] = string.IsNullOrEmpty(dt.Rows[0]["QtySUM"].ToString()) ? 0 : dt.Rows[0]["QtySUM"];
                           dt.Rows[0]["PlannedReplenishmentSUM"] = string.IsNullOrEmpty(dt.Rows[0]["PlannedReplenishmentSUM"].ToString()) ? 0 : dt.Rows[0]["PlannedReplenishmentSUM"];
                           dt.Rows[0]["ActualReplenishmentSUM"] = string.IsNullOrEmpty(dt.Rows[0]["ActualReplenishmentSUM"].ToString()) ? 0 : dt.Rows[0]["ActualReplenishmentSUM"];
                           dt.Rows[0]["SaleTotalSUM"] = string.IsNullOrEmpty(dt.Rows[0]["SaleTotalSUM"].ToString()) ? 0 : dt.Rows[0]["SaleTotalSUM"];
                           dt.Rows[0]["PchTransitNumbersSUM"] = string.IsNullOrEmpty(dt.Rows[0]["PchTransitNumbersSUM"].ToString()) ? 0 : dt.Rows[0]["PchTransitNumbersSUM"];
                           dt.Rows[0]["SellTransitNumbersSUM"] = string.IsNullOrEmpty(dt.Rows[0]["SellTransitNumbersSUM"].ToString()) ? 0 : dt.Rows[0]["SellTransitNumbersSUM"];

                           // Each sum goes through N2 formatting and back through decimal.Parse,
                           // which rounds it to two decimals and drops the SUM suffix from the
                           // key. For example, 1234.5 becomes "1,234.50" and then 1234.50. Both
                           // steps use the current culture, so the group separator written is the
                           // one parsed.
                           obj["LowerBound"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["LowerBoundSUM"]));
                           obj["UpperBound"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["UpperBoundSUM"]));
                           obj["Qty"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["QtySUM"]));

                           obj["PlannedReplenishment"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["PlannedReplenishmentSUM"]));
                           obj["ActualReplenishment"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["ActualReplenishmentSUM"]));
                           obj["SaleTotal"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["SaleTotalSUM"]));
                           obj["PchTransitNumbers"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["PchTransitNumbersSUM"]));
                           obj["SellTransitNumbers"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["SellTransitNumbersSUM"]));
                       }
                       return obj;
                   }
               );
        }

        /// <summary>
        /// One BLL instance per report object, used only by Save.
        /// </summary>
        BuyPchBillBLL bll = new BuyPchBillBLL();
        /// <summary>
        /// Exposed through the framework's WebMethod attribute. Forwards the two lists, the ids,
        /// the bill type and the price and unit radio choices to ProductionPchBill as given, and
        /// returns its result unchanged.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Save(IList item, IList itemsDetails, int whsID, int elyID, int deptID, int billType, int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
            result = bll.ProductionPchBill(item, itemsDetails, whsID, elyID, deptID, billType, radioPrice, radioUnit);
            return result;
        }


        void BindContext()
        {
            // CostText is true for the user with id 1 or for an operator holding permission
            // 1131610.
            bool filter = SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            Context["CostText"] = filter;
        }

        public override void Initialize()
        {
            
            // BindContext runs before base.Initialize, so CostText is already in Context when the
            // base class initializes.
            BindContext();
            base.Initialize();
        }

        public override void InitializeContext()
        {
            // Captions fall back to the literal defaults when not configured; PropertyM is read
            // without a default.
            string ppt1Caption = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            string ppt2Caption = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["Ppt1Caption"] = ppt1Caption;
            Context["Ppt2Caption"] = ppt2Caption;
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
        }

        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }
        protected override int GetMenuId()
        {
            return 1512;
        }

        /// <summary>
        /// 获取系统方案: the report has no system plan of its own.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
