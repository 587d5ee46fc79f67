/*
 * Serves a paged batch tracking report that reads its rows from UP_PD_BatchTrack.
 * InitializeContext sets captions, config flags and a grid width that shrinks while the query
 * panel is shown. DataSource gives GridSpPagerSource a ClickFlag predicate and a row loader, but
 * no totals delegate. When the request carries GoodsID, the loader blanks the warehouse and goods
 * text filters and sets BatchNoMatch to 1. GetSysPlan starts from the shared report filter data
 * and overrides five form defaults.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Task;
using StructureMap;
using D9.BLL;
using D9.Interface.Model;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using Galbenia.Web.Script;

namespace D9.Report.Stock
{
    public class BatchTrack : ReportParent
    {
        public override void InitializeContext()
        {
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            // No fallback value is given for these two keys, unlike the captions above.
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            Context["HasWhsPt"] = ConfigData.GeteValue(ConfigKey.HasWhsPt);
            // queryFlag is true when ClickFlag is absent. Example: DefaultWidth 1000 gives a
            // GridWidth of 744 with the panel and 1000 without it.
            bool queryFlag = !pageParams.ContainsKey("ClickFlag");
            Context["QueryFlag"] = queryFlag;
            Context["GridWidth"] = Convert.ToInt32(Context["DefaultWidth"]) - (queryFlag ? 256 : 0);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(this.pageParams, (param, task) =>
            {
                // Returns true only when ClickFlag is present in the query parameters.
                if (param.ContainsKey("ClickFlag"))
                {//执行查询是不需要第一次时自动查询
                    return true;
                }
                else
                {
                    return false;
                }
            }, (param, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // A GoodsID key in param switches the loader to item mode: warehouse id, warehouse
                // name, goods number and goods name go out empty, and BatchNoMatch is sent as 1.
                // BatchNo, the date ranges and the other filters still pass through unchanged.
                bool queryFormRebulid = param.ContainsKey("GoodsID");
                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                // BillStartDate and BillEndDate are read as DateTime with no fallback, then passed
                // through Utils.GetStartDate and Utils.GetEndDate before reaching the procedure.
                task.AddParameter("@BillStartDate", Utils.GetStartDate(param.GetValue<DateTime>("BillStartDate")));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(param.GetValue<DateTime>("BillEndDate")));
                task.AddParameter("@WhsID", queryFormRebulid ? string.Empty : param.GetValue("WhsID", ""));
                task.AddParameter("@GoodsTypeID", param.GetValue("GoodsTypeID", 0));
                // The request key is BTypeID, while the procedure parameter is @BtypeID.
                task.AddParameter("@BtypeID", param.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@WhsPtNameMatch", param.GetValue("WhsPtNameMatch", 0));
                task.AddParameter("@WhsPtName", queryFormRebulid ? string.Empty : param.GetValue("WhsPtName", ""));
                task.AddParameter("@GoodsNoMatch", param.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", queryFormRebulid ? string.Empty : param.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", param.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", queryFormRebulid ? string.Empty : param.GetValue("GoodsName", ""));
                task.AddParameter("@BillType", param.GetValue("BillType", 1));
                task.AddParameter("@BatchNo", param.GetValue("BatchNo", string.Empty));
                task.AddParameter("@BatchNoMatch", queryFormRebulid ? 1 : param.GetValue("BatchNoMatch", 0));
                task.AddParameter("@ProductDateStart", param.GetValue("ProductDateStart", string.Empty));
                task.AddParameter("@ProductDateEnd", param.GetValue("ProductDateEnd", string.Empty));
                task.AddParameter("@EndDateStart", param.GetValue("EndDateStart", string.Empty));
                task.AddParameter("@EndDateEnd", param.GetValue("EndDateEnd", string.Empty));
                task.AddParameter("@NearDateStart", param.GetValue("NearDateStart", string.Empty));
                task.AddParameter("@NearDateEnd", param.GetValue("NearDateEnd", string.Empty));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // Sent as 0 when there is no GoodsID key, which also leaves the text filters above
                // in effect.
                task.AddParameter("@GoodsID", param.GetValue("GoodsID", 0));
                task.AddParameter("@Ppt1ID", param.GetValue("Ppt1ID", 0));
                task.AddParameter("@Ppt2ID", param.GetValue("Ppt2ID", 0));
                task.AddParameter("@ProductDate", param.GetValue("ProductDate", string.Empty));
                task.AddParameter("@EndDate", param.GetValue("EndDate", string.Empty));
                task.AddParameter("@CostPrice", param.GetValue("CostPrice", 0.0M));
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));

                DataTable summary = task.ExecuteProcedure(pname: "UP_PD_BatchTrack");
                result.Data = summary;
                return result;
            });
        }

        protected override int GetMenuId()
        {
            return 2028;
        }

        public override void InitializeQuery(Task task)
        {

        }

        public override IHashObject GetSysPlan()
        {
            // Starts from utils.ReportFilterDataBind() and overwrites only these five keys; every
            // other key keeps the value that call returned.
            var plan = this.utils.ReportFilterDataBind();
            ((IDictionary<string, object>)plan)["WhsPtNameMatch"] = 0;
            ((IDictionary<string, object>)plan)["GoodsNoMatch"] = 1;
            ((IDictionary<string, object>)plan)["GoodsNameMatch"] = 0;
            ((IDictionary<string, object>)plan)["BatchNoMatch"] = 0;
            ((IDictionary<string, object>)plan)["BillType"] = 1;
            return plan;
        }
    }
}
