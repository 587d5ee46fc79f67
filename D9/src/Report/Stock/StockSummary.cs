/*
 * Produces the stock summary report with paging, sorting and per-operator column permissions.
 * InitializeContext loads configuration flags, the goods-type tree, price column names and
 * permissions, custom settings and formula 3012 into the page context. BindLimit adds four
 * permission flags to both Context and the Limits hash. DataSource sends the filter and grouping
 * keys to UP_PD_StockSummary for a page of rows, with an ORDER BY fragment built from two sort
 * columns, and to UP_PD_StockSummarySum for Qty, DeputyUnitQty and Total. Rows grouped per single
 * goods item at GoodsNo level are further passed through Utils.ConvfactorData and AddCustVal;
 * GetSysPlan's defaults select exactly that grouping.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using System.Data;
using D9.Model;
using D9.Model.BaseInfo;
using Galbenia.Web;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class StockSummary : ReportParent
    {
        public override void InitializeContext()
        {
            Context["HasWhsPt"] = ConfigData.GeteValue(ConfigKey.HasWhsPt, null);
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM, null);
            Context["SerialNoMgt"] = ConfigData.GeteValue(ConfigKey.SerialNoMgt, null);

            Context["IsBatchLimit"] = OperatorLimit.GetLimit(1421410);


            Context["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("P").CustomData; //类别

            // Runs before the custom settings are copied, so a custom setting whose key matches a
            // V or PriceName entry replaces it.
            IniPriceColumn();

            Dictionary<string, object> customSets = new Dictionary<string, object>();
            ReportParent.CustomSettings(customSets);
            // Each custom setting becomes a Context entry under its own key, replacing any value
            // already stored there.
            foreach (KeyValuePair<string, object> customSet in customSets)
            {
                Context[customSet.Key] = customSet.Value;
            }

            IHashObject formula = GetFormula(3012);
            AddClientContext("formula", formula, true);
        }

        #region 列表信息
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (queryParam, task) =>
            {
                D9.Interface.Model.IResultData re = StructureMap.ObjectFactory.GetInstance<D9.Interface.Model.IResultData>();
                string order1 = queryParam.GetValue<string>("Order1", string.Empty);
                // Desc is emitted only when OrderSeq1 equals OrderSeq.Desc and Order1 is
                // non-blank, so a descending flag on an empty column adds nothing.
                string order1Desc = queryParam.GetValue<int>("OrderSeq1", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order1) ? "Desc" : string.Empty;
                string order2 = queryParam.GetValue<string>("Order2", string.Empty);
                string order2Desc = queryParam.GetValue<int>("OrderSeq2", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order2) ? "Desc" : string.Empty;
                // Order1 "GoodsNo" descending with Order2 "Qty" ascending gives "[GoodsNo]
                // Desc,[Qty] ". The default plan, with only Order2 "GoodsNo" ascending, gives "
                // [GoodsNo] ". With no columns the string is two spaces, and the comma appears
                // only when both columns are set.
                string orderStr = string.Format("{0} {1}{2}{3} {4}", QuoteOrderColumn(order1), order1Desc, !string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2) ? "," : string.Empty, QuoteOrderColumn(order2), order2Desc);
                
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", string.Empty));
                task.AddParameter("@GoodsID", queryParam.GetValue<string>("GoodsID", string.Empty));
                task.AddParameter("@GoodsTypeID", queryParam.GetValue<string>("GoodsTypeID", string.Empty));
                task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNoMatch", queryParam.GetValue<int>("GoodsNoMatch", 1));
                task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@GoodsNameMatch", queryParam.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@Spec", queryParam.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", queryParam.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Model", queryParam.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", queryParam.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@AbbName", queryParam.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", queryParam.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", queryParam.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", queryParam.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", queryParam.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", queryParam.GetValue<int>("BarCodeMatch", 0));
                // StockStt defaults to StockStt.All, and the second grouping defaults to parameter
                // 1 at level 6 when the plan omits them.
                task.AddParameter("@ShowStop", queryParam.GetValue<bool>("ShowStop", false));
                task.AddParameter("@StockStt", queryParam.GetValue<int>("StockStt", (int)StockStt.All));
                task.AddParameter("@SumParam1", queryParam.GetValue<int>("SumParam1", 0));
                task.AddParameter("@SumLevel1", queryParam.GetValue<int>("SumLevel1", 0));
                task.AddParameter("@SumParam2", queryParam.GetValue<int>("SumParam2", 1));
                task.AddParameter("@SumLevel2", queryParam.GetValue<int>("SumLevel2", 6));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@OrderStr", orderStr);

                DataTable table = task.ExecuteProcedure("UP_PD_StockSummary");
                // These checks read a missing SumParam2 or SumLevel2 as 0, not as the 1 and 6 sent
                // to the procedure. The conversion runs only for single-item grouping at GoodsNo
                // level with at least one row.
                if (table.Rows.Count > 0 && queryParam.GetValue<int>("SumParam2", 0) == (int)SumParam.Single 
                    && queryParam.GetValue<int>("SumLevel2", 0) == (int)SumLevel.GoodsNo)
                    table = Utils.ConvfactorData(table);

                // AddCustVal runs for every GoodsNo-level result, whatever SumParam2 is and even
                // when the table is empty.
                if (queryParam.GetValue<int>("SumLevel2", 0) == (int)SumLevel.GoodsNo)
                    AddCustVal(table);

                re.Data = table;

                return re;
            }, (queryParam, task) =>
            {
                // Totals use the same filters as the page query but without paging or ordering.
                // Only Qty, DeputyUnitQty and Total are copied from the first row, and a null or
                // empty table yields an empty hash.
                IHashObject re = new HashObject();

                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", string.Empty));
                task.AddParameter("@GoodsID", queryParam.GetValue<string>("GoodsID", string.Empty));
                task.AddParameter("@GoodsTypeID", queryParam.GetValue<string>("GoodsTypeID", string.Empty));
                task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNoMatch", queryParam.GetValue<int>("GoodsNoMatch", 1));
                task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@GoodsNameMatch", queryParam.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@Spec", queryParam.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", queryParam.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Model", queryParam.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", queryParam.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@AbbName", queryParam.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", queryParam.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", queryParam.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", queryParam.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", queryParam.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", queryParam.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@ShowStop", queryParam.GetValue<bool>("ShowStop", false));
                task.AddParameter("@StockStt", queryParam.GetValue<int>("StockStt", (int)StockStt.All));
                task.AddParameter("@SumParam1", queryParam.GetValue<int>("SumParam1", 0));
                task.AddParameter("@SumLevel1", queryParam.GetValue<int>("SumLevel1", 0));
                task.AddParameter("@SumParam2", queryParam.GetValue<int>("SumParam2", 1));
                task.AddParameter("@SumLevel2", queryParam.GetValue<int>("SumLevel2", 6));
                task.AddParameter("@OperatorID", SessionManager.UserID);

                DataTable table = task.ExecuteProcedure("UP_PD_StockSummarySum");
                if (table != null && table.Rows.Count > 0)
                {
                    re["Qty"] = table.Rows[0]["Qty"];
                    re["DeputyUnitQty"] = table.Rows[0]["DeputyUnitQty"];
                    re["Total"] = table.Rows[0]["Total"];
                }

                return re;
            });
        }


        private static string QuoteOrderColumn(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return string.Empty;
            // Wraps the trimmed name in square brackets and doubles every closing bracket, so "
            // a]b " becomes "[a]]b]"; a blank name gives an empty string, leaving that sort slot
            // empty.
            return "[" + name.Trim().Replace("]", "]]") + "]";
        }

        #endregion

        protected override int GetMenuId()
        {
            return 2010;
        }

        public override void InitializeQuery(Task task)
        {

        }

        protected override void BindLimit()
        {
            // Context["Limits"] is read after the base call and cast to IHashObject; the four
            // flags set below are written both to Context and into that hash.
            base.BindLimit();

            IHashObject limits = (IHashObject)Context["Limits"];
            // User ID 1 receives all four flags without a permission query.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["WhsPtD"] = true;
                Context["StockD"] = true;
                Context["CostPrice"] = true;
                Context["SNStock"] = true;
            }
            else
            {
                int[] lims = new int[]
                {
                    1420510, //是否仓位管理
                    1420110, //仓库库存盘点
                    1131610, //成本价权限
                    1421210//是否启用串号跟踪
                };
                // One call fetches all four permission IDs, and each value is converted with
                // Convert.ToBoolean and stored under a short Context key.
                IHashObject limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, lims);
                Context["WhsPtD"] = Convert.ToBoolean(limit["1420510"]);
                Context["StockD"] = Convert.ToBoolean(limit["1420110"]);
                Context["CostPrice"] = Convert.ToBoolean(limit["1131610"]);
                Context["SNStock"] = Convert.ToBoolean(limit["1421210"]);
            }

            limits["WhsPtD"] = Context["WhsPtD"];
            limits["StockD"] = Context["StockD"];
            limits["CostPrice"] = Context["CostPrice"];
            limits["SNStock"] = Context["SNStock"];
            Context["Limits"] = limits;
        }

        #region 二阶段
        /// <summary>
        /// 默认的系统翻页方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // The defaults group by single goods item at GoodsNo level and sort ascending by
            // GoodsNo, the combination that triggers ConvfactorData and AddCustVal in DataSource.
            // Only GoodsNo matching defaults to 1.
            HashObject re = new HashObject();

            re["GoodsNoMatch"] = 1;
            re["SumParam2"] = (int)SumParam.Single;
            re["SumLevel2"] = (int)SumLevel.GoodsNo;
            re["Order2"] = "GoodsNo";
            re["OrderSeq2"] = (int)OrderSeq.Asc;

            re["StockStt"] = (int)StockStt.All;

            re["GoodsNameMatch"] = 0;
            re["ModelMatch"] = 0;
            re["AbbNameMatch"] = 0;
            re["BrandMatch"] = 0;
            re["SpecMatch"] = 0;
            re["BarCodeMatch"] = 0;

            return re;
        }
        #endregion

        #region 数据定制

        private void IniPriceColumn()
        {
            // The five price permission IDs are fetched in one call, and each result is passed
            // through GetAllowLimit into a Context key formed as "V" plus the ID.
            IHashObject limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, new int[] { 1131010, 1131110, 1131210, 1131310, 1131410 });

            Context["V1131010"] = GetAllowLimit(limit, 1131010);
            Context["V1131110"] = GetAllowLimit(limit, 1131110);
            Context["V1131210"] = GetAllowLimit(limit, 1131210);
            Context["V1131310"] = GetAllowLimit(limit, 1131310);
            Context["V1131410"] = GetAllowLimit(limit, 1131410);

            GetDIYPriceLimit();  //获取自定义价格权限
            DataTable allpricedt = new ProductInfo().GetPriceInfo();
            foreach (DataRow row in allpricedt.Rows)
            {
                // Each price row adds its display name under "PriceName" plus its PriceID; for
                // example, PriceID 3 gives Context["PriceName3"].
                string key = "PriceName" + row["PriceID"].ToString();
 
                Context[key] = row["DisplayName"].ToString();
            }

        }
        #endregion

    }
}
