/*
 * Serves a sales summary report: it fills the page context with property captions, custom-field
 * visibility flags and names, permission flags and a rounding formula, and it gives default query
 * settings. GetCustom and GetCustomName open a separate database task for every custom field, so
 * context setup runs thirty small queries. The data source pairs two stored procedures fed from
 * the same request filters: one returns a page of summary rows, the other a single row of totals.
 * Both read every filter through GetValue with a default, so missing request keys fall back to
 * fixed values.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;
using D9.BLL;
using D9.Model;
using D9.BLL.Login;
using D9.BLL.Bill;
using D9.BLL.SysSet;
using D9.Interface.Model;
using StructureMap;
using D9.Common;

namespace D9.Report.Sale
{
    /// <summary>
    /// Only logged-in users can reach this page. It gets its page flow from ReportParent and
    /// overrides context setup, default plan, data source and menu ID.
    /// </summary>
    [Galbenia.Web.Script.NeedLogin]
    public class SaleSummary : ReportParent
    {
        /// <summary>
        /// Fills every key the report page reads. ShowGoods and ShowBtype are computed at the end
        /// from values stored earlier, so those earlier assignments must run first.
        /// </summary>
        public override void InitializeContext()
        {
            Context["Ppt1Caption"] = ConfigData.GeteValue<String>(ConfigKey.Ppt1Caption, "属性一", null);
            Context["Ppt2Caption"] = ConfigData.GeteValue<String>(ConfigKey.Ppt2Caption, "属性二", null);
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM, null);

            // Holds the ten goods and business-unit custom-field visibility flags. The whole
            // object goes into CustomLimit, and each flag is also copied to its own key, with
            // false when missing.
            var custom = GetCustom();
            Context["CustomLimit"] = custom;
            Context["GoodsCustom1"] = custom.GetValue<Boolean>("GoodsCustom1", false);
            Context["GoodsCustom2"] = custom.GetValue<Boolean>("GoodsCustom2", false);
            Context["GoodsCustom3"] = custom.GetValue<Boolean>("GoodsCustom3", false);
            Context["GoodsCustom4"] = custom.GetValue<Boolean>("GoodsCustom4", false);
            Context["GoodsCustom5"] = custom.GetValue<Boolean>("GoodsCustom5", false);
            Context["BtypeCustom1"] = custom.GetValue<Boolean>("BtypeCustom1", false);
            Context["BtypeCustom2"] = custom.GetValue<Boolean>("BtypeCustom2", false);
            Context["BtypeCustom3"] = custom.GetValue<Boolean>("BtypeCustom3", false);
            Context["BtypeCustom4"] = custom.GetValue<Boolean>("BtypeCustom4", false);
            Context["BtypeCustom5"] = custom.GetValue<Boolean>("BtypeCustom5", false);

            // Names without a prefix. A field that has no stored name gets the default text plus
            // its number.
            Context["GoodsC1Name"] = GetCustomName("P", 1);
            Context["GoodsC2Name"] = GetCustomName("P", 2);
            Context["GoodsC3Name"] = GetCustomName("P", 3);
            Context["GoodsC4Name"] = GetCustomName("P", 4);
            Context["GoodsC5Name"] = GetCustomName("P", 5);
            Context["BtypeC1Name"] = GetCustomName("B", 1);
            Context["BtypeC2Name"] = GetCustomName("B", 2);
            Context["BtypeC3Name"] = GetCustomName("B", 3);
            Context["BtypeC4Name"] = GetCustomName("B", 4);
            Context["BtypeC5Name"] = GetCustomName("B", 5);

            // The same names, except that a default name is prefixed with the goods or
            // business-unit heading text passed in. A stored custom name is used unchanged.
            Context["GoodsCap1Name"] = GetCustomName("P", 1, "商品");
            Context["GoodsCap2Name"] = GetCustomName("P", 2, "商品");
            Context["GoodsCap3Name"] = GetCustomName("P", 3, "商品");
            Context["GoodsCap4Name"] = GetCustomName("P", 4, "商品");
            Context["GoodsCap5Name"] = GetCustomName("P", 5, "商品");
            Context["BtypeCap1Name"] = GetCustomName("B", 1, "往来单位");
            Context["BtypeCap2Name"] = GetCustomName("B", 2, "往来单位");
            Context["BtypeCap3Name"] = GetCustomName("B", 3, "往来单位");
            Context["BtypeCap4Name"] = GetCustomName("B", 4, "往来单位");
            Context["BtypeCap5Name"] = GetCustomName("B", 5, "往来单位");

            // Goods columns show when PropertyM converts to 1 or any goods custom flag is true. If
            // PropertyM is null, Convert.ToInt32 yields 0, so only the flags decide.
            Context["ShowGoods"] = Convert.ToInt32(Context["PropertyM"]) == 1 || Convert.ToBoolean(Context["GoodsCustom1"]) || Convert.ToBoolean(Context["GoodsCustom2"]) ||
                    Convert.ToBoolean(Context["GoodsCustom3"]) || Convert.ToBoolean(Context["GoodsCustom4"]) || Convert.ToBoolean(Context["GoodsCustom5"]);
            // Business-unit columns show only when at least one of the five business-unit custom
            // flags is true. There is no property setting here.
            Context["ShowBtype"] = Convert.ToBoolean(Context["BtypeCustom1"]) || Convert.ToBoolean(Context["BtypeCustom2"]) ||
                    Convert.ToBoolean(Context["BtypeCustom3"]) || Convert.ToBoolean(Context["BtypeCustom4"]) || Convert.ToBoolean(Context["BtypeCustom5"]);

            //成本单价显示禁止
            Context["ViewLimit"] = OperatorLimit.GetLimit(1320410);
            // The cost limit is read the same way as ViewLimit, but with its own limit code.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            // Defaults to false when the setting is absent.
            Context["AllowQueryHisData"] = ConfigData.GeteValue<Boolean>(ConfigKey.AllowQueryHisData, false, null);
            //单据金额四舍五入函数
            var width = this.GetFormula(2004);
            AddClientContext("formula", width, true);
        }

        /// <summary>
        /// Default query plan for a new report. The date range runs from the first day of the
        /// current month, for example day 1 at midnight whatever today's date is, to the end date
        /// that Utils derives from today.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject results = new HashObject();
            results["BillDateType"] = (int)BillDateType.BillDate;
            results["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            results["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
            results["SaleBillOut"] = 1;
            results["SaleBillIn"] = 1;
            results["GoodsNoMatch"] = 1;
            results["GoodsNameMatch"] = 0;
            results["ModelMatch"] = 0;
            results["GoodsAbbNameMatch"] = 0;
            results["BrandMatch"] = 0;
            results["SpecMatch"] = 0;
            results["BarCodeMatch"] = 0;
            results["SummaryMatch"] = 0;
            results["DescriptionMatch"] = 0;
            results["RemarkMatch"] = 0;
            // GiftState 9 matches the default used by both data source queries when the request
            // omits it.
            results["GiftState"] = 9;
            results["CollectType1"] = 1;
            // The first grouping level, its ordering and the ascending sort are preset. Only Goods
            // is turned on among the dimension switches.
            results["Layer1"] = 6;
            results["OrderType1"] = 3;
            results["OrderSeq1"] = (int)OrderSeq.Asc;
            results["Goods"] = true;
            return results;
        }
        /// <summary>
        /// Collects the ten visibility flags into one hash keyed GoodsCustom1 to GoodsCustom5 and
        /// BtypeCustom1 to BtypeCustom5, one database query per key.
        /// </summary>
        private IHashObject GetCustom()
        {
            HashObject results = new HashObject();
            results["GoodsCustom1"] = GetCustom("P", 1);
            results["GoodsCustom2"] = GetCustom("P", 2);
            results["GoodsCustom3"] = GetCustom("P", 3);
            results["GoodsCustom4"] = GetCustom("P", 4);
            results["GoodsCustom5"] = GetCustom("P", 5);
            results["BtypeCustom1"] = GetCustom("B", 1);
            results["BtypeCustom2"] = GetCustom("B", 2);
            results["BtypeCustom3"] = GetCustom("B", 3);
            results["BtypeCustom4"] = GetCustom("B", 4);
            results["BtypeCustom5"] = GetCustom("B", 5);
            return results;
        }

        /// <summary>
        /// A type of "P" reads the goods custom-item table, and any other value reads the
        /// business-unit table. The result is true only when a row exists for the ID and its IsShow
        /// converts to 1. A missing row gives false.
        /// </summary>
        private bool GetCustom(string type, int ID)
        {
            Boolean bl = false;
            string BtypeShow = @"select IsShow from BD_Btype_CustomItem where CustItemID = @ID ";
            string GoodsShow = @"select IsShow from BD_Goods_CustomItem where CustItemID = @ID ";
            using (Task t = new Task(ConnectionString()))
            {
                t.AddParameter("@ID", ID);
                if (type == "P")
                {
                    var row = t.ExecuteFirstRowSQL(GoodsShow);
                    // The null check comes first, so a field with no row never reaches Convert.
                    bl = row != null && Convert.ToInt32(row["IsShow"]) == 1;
                }
                else
                {
                    var row = t.ExecuteFirstRowSQL(BtypeShow);
                    bl = row != null && Convert.ToInt32(row["IsShow"]) == 1;
                }
            }
            return bl;
        }

        /// <summary>
        /// Reads the custom item name for the ID from the goods table ("P") or the business-unit
        /// table (anything else). With no row, the default text plus the ID is used, prefixed with
        /// HeadName. For ID 3 and no row, the result is HeadName, then the default text, then 3.
        /// </summary>
        private string GetCustomName(string type, int ID, string HeadName = "")
        {
            string Name = "自定义字段" + ID;
            string BtypeShow = @"select CustItemName from BD_Btype_CustomItem where CustItemID = @ID ";
            string GoodsShow = @"select CustItemName from BD_Goods_CustomItem where CustItemID = @ID ";

            using (Task t = new Task(ConnectionString()))
            {
                t.AddParameter("@ID", ID);
                string SQL = "";
                if (type == "P")
                {
                    SQL = GoodsShow;
                }
                else
                {
                    SQL = BtypeShow;
                }
                var Row = t.ExecuteFirstRowSQL(SQL);
                // A missing row falls back to the default text, so it takes the same branch as a
                // stored name that equals the default.
                string name = Row != null ? Row["CustItemName"].ToString() : Name;
                // Only the default name gets the HeadName prefix. With the default empty HeadName,
                // the default name is returned unchanged.
                if (name == Name)
                {
                    Name = HeadName + Name;
                }
                else
                {
                    Name = name;
                }
            }
            return Name;
        }


        /// <summary>
        /// Gives GridSpPagerSource two delegates. The first fills a page of rows, and the second
        /// returns a hash of column totals. Each delegate sets its own parameters on the task it
        /// receives.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // Summary procedures can run long, so the command timeout is raised to 600
                // seconds. The totals delegate does the same.
                task.CommandTimeout = 600;
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                // With the bill-date type, the end date is passed as given. For any other date
                // type, one second is added to the end value before it is sent.
                if (re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                else
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));
                task.AddParameter("@SaleBillOut", re.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", re.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));
                task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                task.AddParameter("@BillState", re.GetValue<int>("BillState", 0));
                task.AddParameter("@Privilege", re.GetValue<int>("Privilege", 0));
                task.AddParameter("@CollectType1", re.GetValue<int>("CollectType1", 0));
                task.AddParameter("@Layer1", re.GetValue<int>("Layer1", 0));
                task.AddParameter("@CollectType2", re.GetValue<int>("CollectType2", 0));
                task.AddParameter("@Layer2", re.GetValue<int>("Layer2", 0));
                task.AddParameter("@Goods", re.GetValue<int>("Goods", 1));
                task.AddParameter("@Ppt1", re.GetValue<int>("Ppt1", 0));
                task.AddParameter("@Ppt2", re.GetValue<int>("Ppt2", 0));
                task.AddParameter("@GoodsC1", re.GetValue<int>("GoodsC1", 0));
                task.AddParameter("@GoodsC2", re.GetValue<int>("GoodsC2", 0));
                task.AddParameter("@GoodsC3", re.GetValue<int>("GoodsC3", 0));
                task.AddParameter("@GoodsC4", re.GetValue<int>("GoodsC4", 0));
                task.AddParameter("@GoodsC5", re.GetValue<int>("GoodsC5", 0));
                task.AddParameter("@Btype", re.GetValue<int>("Btype", 1));
                task.AddParameter("@BtypeC1", re.GetValue<int>("BtypeC1", 0));
                task.AddParameter("@BtypeC2", re.GetValue<int>("BtypeC2", 0));
                task.AddParameter("@BtypeC3", re.GetValue<int>("BtypeC3", 0));
                task.AddParameter("@BtypeC4", re.GetValue<int>("BtypeC4", 0));
                task.AddParameter("@BtypeC5", re.GetValue<int>("BtypeC5", 0));
                task.AddParameter("@OrderType1", re.GetValue<int>("OrderType1", 0));
                task.AddParameter("@OrderSeq1", re.GetValue<int>("OrderSeq1", 1));
                task.AddParameter("@OrderType2", re.GetValue<int>("OrderType2", 0));
                task.AddParameter("@OrderSeq2", re.GetValue<int>("OrderSeq2", 1));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                // The operator ID comes from the session, not the request, so a client cannot
                // choose it.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                result.IsSuccess = true;
                // IsSuccess is set before the call. If the procedure throws, the exception leaves
                // the delegate and the result is not returned.
                DataTable data = task.ExecuteProcedure("UP_PD_QuerySaleSummaryList");
                // Utils.ConvfactorData processes the rows only when the procedure returned a Unit
                // column.
                if (data.Columns.Contains("Unit")) {
                    data = Utils.ConvfactorData(data);
                }
                // A single row whose BSQty is null means no sales matched. It is replaced by an
                // empty table, so the grid gets no rows instead of one empty row.
                if (data.Rows.Count == 1 && data.Rows[0].IsNull("BSQty")) {
                    data = new DataTable();
                }
                result.Data = data;
                return result;
            },
            (re, task) =>
            {
                // Runs the totals procedure with the same date, bill, filter, grouping, property
                // and history parameters as the page query. It does not send the custom-column,
                // Btype or ordering parameters.
                IHashObject results = new HashObject();
                task.CommandTimeout = 600;
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                if (re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                else
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));
                task.AddParameter("@SaleBillOut", re.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", re.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));
                task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                task.AddParameter("@BillState", re.GetValue<int>("BillState", 0));
                task.AddParameter("@Privilege", re.GetValue<int>("Privilege", 0));
                task.AddParameter("@CollectType1", re.GetValue<int>("CollectType1", 0));
                task.AddParameter("@Layer1", re.GetValue<int>("Layer1", 0));
                task.AddParameter("@CollectType2", re.GetValue<int>("CollectType2", 0));
                task.AddParameter("@Layer2", re.GetValue<int>("Layer2", 0));
                task.AddParameter("@Goods", re.GetValue<int>("Goods", 1));
                task.AddParameter("@Ppt1", re.GetValue<int>("Ppt1", 0));
                task.AddParameter("@Ppt2", re.GetValue<int>("Ppt2", 0));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // The totals procedure is expected to return at least one row, because row 0 is
                // read directly below.
                var dt = task.ExecuteProcedure("UP_PD_SaleSummaryListSum");
                // The procedure's TaxTotal and DiscTotal columns are renamed SaleTaxTotal and
                // SaleDiscTotal in the result hash. The other columns keep their names.
                results["BSQty"] = dt.Rows[0]["BSQty"];
                results["DeputyUnitQty"] = dt.Rows[0]["DeputyUnitQty"];
                results["SaleTotal"] = dt.Rows[0]["SaleTotal"];
                results["SaleTaxTotal"] = dt.Rows[0]["TaxTotal"];
                results["SaleDiscTotal"] = dt.Rows[0]["DiscTotal"];
                results["CostTotal"] = dt.Rows[0]["CostTotal"];
                results["Profit"] = dt.Rows[0]["Profit"];
                results["GiftQty"] = dt.Rows[0]["GiftQty"];
                // The two privilege totals are copied only when the request asked for privilege,
                // which matches the Privilege parameter sent to the procedure.
                if (re.GetValue<int>("Privilege", 0) == 1)
                {
                    results["Privilege"] = dt.Rows[0]["Privilege"];
                    results["SalePrivilege"] = dt.Rows[0]["SalePrivilege"];
                }
                return results;
            });
        }
        /// <summary>
        /// No extra setup is applied to the query task.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
            
        }
        protected override int GetMenuId()
        {
            return 1008;
        }
    }
}
