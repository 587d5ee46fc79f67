/*
 * A login-only product-model picker page that copies quantity precision, warehouse IDs and
 * assembly options from page parameters into Context, along with how many rows each side of the
 * current bill may still add. Its grid pages through UP_PD_ProduceModelList with @Type 1.
 * QueryListAndDetail calls the same procedure with @Type 2 for the chosen bill numbers and returns
 * every table it yields.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using D9.BLL;
using D9.Model;
using D9.Common;
using StructureMap;
using D9.Interface.Model;

namespace D9.Report.Stock
{
     [NeedLogin]
     public class SelectProduceModel:Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["QtyDit"] = D9DitSettingsSession.GetDitSessionValue().QtyDit;
            //当前单据还可以创建的最大行数
            Context["OutMaxRowCount"] = 500 - Convert.ToInt32(pageParams["OutRowCount"]);
            // Rows are capped at 500 per bill, so an InRowCount of 120 leaves 380; a missing count
            // converts to 0 and leaves 500.
            Context["InMaxRowCount"] = 500 - Convert.ToInt32(pageParams["InRowCount"]);
            Context["OutWhsID"] = pageParams["OutWhsID"];
            Context["InWhsID"] = pageParams["InWhsID"];
            //计价方式
            Context["AssembleCalcCost"] = pageParams["AssembleCalcCost"];
            Context["GroupIDCount"] = pageParams["GroupIDCount"];
            Context["AssemblyType"] = pageParams["AssemblyType"];
            Context["gridData"] = DataSource();
        }

        public IPagerDataSource DataSource()
        {
            return new GridSpPagerSource(pageParams, (queryParam, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                DataTable dt = default(DataTable);
                task.AddParameter("@Type", 1);
                // A request without paging values gets page 1 with 15 rows.
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo",1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize",15));
                task.AddParameter("@SearchStr",queryParam.GetValue<string>("SearchStr",string.Empty));
                dt = task.ExecuteProcedure("UP_PD_ProduceModelList");
                // Ckb is a per-row selection flag, set to false on each row so every model starts
                // unchecked.
                dt.Columns.Add(new DataColumn("Ckb", typeof(bool)));
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["Ckb"] = false;
                    }
                }
                result.Data = dt;
                return result;
            });
        }

        [WebMethod]
        public IResultData QueryListAndDetail(IHashObject param)
        {
            var result = ObjectFactory.GetInstance<IResultData>();
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@Type", 2);
                // The remaining-row limit and both warehouse IDs come from the caller, which sends
                // the same values computed in Initialize.
                task.AddParameter("@MaxRowCount", param["MaxRowCount"]);
                task.AddParameter("@IndexWhsID", param["IndexWhsID"]);
                task.AddParameter("@DetailWhsID", param["DetailWhsID"]);
                task.AddParameter("@BillNoStr", param["BillNos"]);
                DataTable[] dts = task.ExecuteProcedureEx("UP_PD_ProduceModelList");
                // When the procedure returns no tables, result.Data stays unset.
                if (dts != null && dts.Length > 0)
                {
                    result.Data = dts;
                }
            }
            return result;
        }
    }
}
