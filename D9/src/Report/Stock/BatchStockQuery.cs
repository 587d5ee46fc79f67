/*
 * Serves a paged batch-stock report. InitializeContext fills the page Context with property
 * captions, layout widths and permission flags, including one price-visibility flag per limit id
 * and one display name per configured price. DataSource wraps a GridSpPagerSource with three
 * delegates: a predicate on ClickFlag and IsContinueFirst, a row loader and a totals loader. Both
 * loaders call UP_PD_BatchStockQuery with the same request filters, using a default for each
 * missing key, and differ only in @SumOrNot. GetSysPlan supplies the default match modes for the
 * query form.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Task;
using StructureMap;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using Galbenia.Web.Script;

namespace D9.Report.Stock
{
    public class BatchStockQuery : ReportParent
    {
        /// <summary>
        /// Builds the Context values the page needs, with pageParams deciding the layout. Example:
        /// with DefaultWidth 1000 and no ClickFlag, IsShowQuery is true, DefaultColWidth is 80 and
        /// GridWidth is 760; with ClickFlag present they become false, 120 and 1000.
        /// </summary>
        public override void InitializeContext()
        {
            // Captions fall back to the given literals when the config key has no value; PropertyM
            // and HasWhsPt fall back to 0.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            this.Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0);
            this.Context["HasWhsPt"] = ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0);
            Context["IsShowQuery"] = !pageParams.ContainsKey("ClickFlag");
            Context["DefaultColWidth"] = pageParams.ContainsKey("ClickFlag") ? 120 : 80;
            // Convert.ToInt32 turns a null DefaultWidth into 0, so the grid width would then be 0
            // or -240.
            Context["GridWidth"] = Convert.ToInt32(Context["DefaultWidth"]) - (pageParams.ContainsKey("ClickFlag") ? 0 : 240);
            this.Context["BatchNumStalkLimit"] = OperatorLimit.GetLimit(1421510);
            this.IniPriceColumn();
        }

        /// <summary>
        /// Fetches the five limit ids in a single OperatorLimit call and exposes each one as
        /// Context["V" + id], so 1131010 becomes V1131010. It then adds one Context entry per price
        /// row.
        /// </summary>
        private void IniPriceColumn()
        {
            var limitData = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, new[] { 1131010, 1131110, 1131210, 1131310, 1131410 });
            Context["V1131010"] = GetAllowLimit(limitData, 1131010);
            Context["V1131110"] = GetAllowLimit(limitData, 1131110);
            Context["V1131210"] = GetAllowLimit(limitData, 1131210);
            Context["V1131310"] = GetAllowLimit(limitData, 1131310);
            Context["V1131410"] = GetAllowLimit(limitData, 1131410);
            GetDIYPriceLimit();

            ProductInfo productInfo = new ProductInfo();
            // One key per row of GetPriceInfo: a row with PriceID 3 and DisplayName X sets
            // Context["PriceName3"] to X. Rows sharing a PriceID overwrite each other, and the
            // last one wins.
            foreach (DataRow priceRow in productInfo.GetPriceInfo().Rows)
            {
                string priceKey = "PriceName" + priceRow["PriceID"].ToString();
                Context[priceKey] = priceRow["DisplayName"].ToString();
            }
        }

        /// <summary>
        /// Returns a pager source over pageParams. Each delegate receives the query parameters and
        /// a Task, and adds procedure parameters to that Task before executing it.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(this.pageParams, (param, task) =>
            {
                // True exactly when ClickFlag is present or IsContinueFirst is true; a missing
                // IsContinueFirst counts as false.
                if (param.ContainsKey("ClickFlag") || param.GetValue("IsContinueFirst", false))
                {//查询存在或是继续执行时,不进行第一次查询
                    return true;
                }
                else
                {
                    return false;
                }
            }, (param, task) =>
            {
                // The result object comes from the StructureMap container, and only its Data is
                // set.
                var result = ObjectFactory.GetInstance<IResultData>();

                // Every filter is read with a default per key, so a missing filter sends an empty
                // string, 0, or -1 for RemainingDay. Keep this list identical to the one in the
                // totals delegate; otherwise the totals describe a different set of rows than the
                // pages.
                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                task.AddParameter("@WhsTypeID", param.GetValue("WhsTypeID", ""));
                task.AddParameter("@SumLevel1", param.GetValue("SumLevel1", 0));
                task.AddParameter("@WhsPtNameMatch", param.GetValue("WhsPtNameMatch", 0));
                task.AddParameter("@WhsPtName", param.GetValue("WhsPtName", ""));
                task.AddParameter("@GoodsTypeID", param.GetValue("GoodsTypeID", 0));
                task.AddParameter("@GoodsNoMatch", param.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", param.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue("GoodsName", ""));
                // The operator comes from the session, not from the request.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // GoodsID is passed exactly as stored in param, without the typed read that
                // GetValue gives the other keys.
                task.AddParameter("@GoodsID", param.ContainsKey("GoodsID") ? param["GoodsID"] : 0);
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@SpecSum", param.GetValue("SpecSum", 0));
                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@ModelSum", param.GetValue("ModelSum", 0));
                task.AddParameter("@AbbName", param.GetValue("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", param.GetValue("AbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                task.AddParameter("@BatchNumber", param.GetValue("BatchNumber", string.Empty));
                task.AddParameter("@BatchNumberMatch", param.GetValue("BatchNumberMatch", 0));
                task.AddParameter("@ProductDateStart", param.GetValue("ProductDateStart", string.Empty));
                task.AddParameter("@ProductDateEnd", param.GetValue("ProductDateEnd", string.Empty));
                task.AddParameter("@EndDateStart", param.GetValue("EndDateStart", string.Empty));
                task.AddParameter("@EndDateEnd", param.GetValue("EndDateEnd", string.Empty));
                task.AddParameter("@NearDateStart", param.GetValue("NearDateStart", string.Empty));
                task.AddParameter("@NearDateEnd", param.GetValue("NearDateEnd", string.Empty));
                // 0 asks the procedure for the page rows. The totals delegate sends 1 with the
                // same filters.
                task.AddParameter("@SumOrNot", 0);
                task.AddParameter("@RemainingDayMatch", param.GetValue("RemainingDayMatch", 0));
                task.AddParameter("@RemainingDay", param.GetValue("RemainingDay", -1));
                task.AddParameter("@IsRDayLessThanNDay", param.GetValue("IsRDayLessThanNDay", 0));

                DataTable summary = task.ExecuteProcedure(pname: "UP_PD_BatchStockQuery");
                // Page rows go through Utils.ConvfactorData before reaching the grid, but the
                // totals below do not.
                summary = Utils.ConvfactorData(summary);
                result.Data = summary;
                return result;
            }, (param, task) =>
            {
                // Reads the summary result of the same procedure into a new HashObject with the
                // keys Qty and DeputyUnitQty.
                var total = new HashObject();

                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                task.AddParameter("@WhsTypeID", param.GetValue("WhsTypeID", ""));
                task.AddParameter("@SumLevel1", param.GetValue("SumLevel1", 0));
                task.AddParameter("@WhsPtNameMatch", param.GetValue("WhsPtNameMatch", 0));
                task.AddParameter("@WhsPtName", param.GetValue("WhsPtName", ""));
                task.AddParameter("@GoodsTypeID", param.GetValue("GoodsTypeID", 0));
                task.AddParameter("@GoodsNoMatch", param.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", param.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue("GoodsName", ""));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@GoodsID", param.ContainsKey("GoodsID") ? param["GoodsID"] : 0);
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@SpecSum", param.GetValue("SpecSum", 0));
                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@ModelSum", param.GetValue("ModelSum", 0));
                task.AddParameter("@AbbName", param.GetValue("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", param.GetValue("AbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                task.AddParameter("@BatchNumber", param.GetValue("BatchNumber", string.Empty));
                task.AddParameter("@BatchNumberMatch", param.GetValue("BatchNumberMatch", 0));
                task.AddParameter("@ProductDateStart", param.GetValue("ProductDateStart", string.Empty));
                task.AddParameter("@ProductDateEnd", param.GetValue("ProductDateEnd", string.Empty));
                task.AddParameter("@EndDateStart", param.GetValue("EndDateStart", string.Empty));
                task.AddParameter("@EndDateEnd", param.GetValue("EndDateEnd", string.Empty));
                task.AddParameter("@NearDateStart", param.GetValue("NearDateStart", string.Empty));
                task.AddParameter("@NearDateEnd", param.GetValue("NearDateEnd", string.Empty));
                task.AddParameter("@SumOrNot", 1);
                task.AddParameter("@RemainingDayMatch", param.GetValue("RemainingDayMatch", 0));
                task.AddParameter("@RemainingDay", param.GetValue("RemainingDay", -1));
                task.AddParameter("@IsRDayLessThanNDay", param.GetValue("IsRDayLessThanNDay", 0));

                DataTable sumData = task.ExecuteProcedure(pname: "UP_PD_BatchStockQuery");
                // Expects at least one row, because Rows[0] on an empty table throws
                // IndexOutOfRangeException. The values are copied as they are, so a DBNull stays
                // DBNull.
                total.Add("Qty", sumData.Rows[0]["Qty"]);
                total.Add("DeputyUnitQty", sumData.Rows[0]["DeputyUnitQty"]);
                return total;
            });
        }

        /// <summary>
        /// Default form plan: goods number match mode 1 and the other three match modes 0. It
        /// starts from an empty HashObject, so no other key gets a default here.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject plan = new HashObject();
            ((IDictionary<string, object>)plan)["GoodsNoMatch"] = 1;
            ((IDictionary<string, object>)plan)["WhsPtNameMatch"] = 0;
            ((IDictionary<string, object>)plan)["GoodsNameMatch"] = 0;
            ((IDictionary<string, object>)plan)["BatchNumberMatch"] = 0;
            return plan;
        }

        /// <summary>
        /// Adds nothing; every procedure parameter is added inside the DataSource delegates.
        /// </summary>
        public override void InitializeQuery(Task task)
        {

        }

        protected override int GetMenuId()
        {
            return 2027;
        }
    }
}
