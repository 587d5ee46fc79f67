/*
 * Drives the member consumption summary report. InitializeContext fills Context with property
 * captions, visibility flags and names for the five goods custom fields, whether goods options are
 * shown, and the view and cost permissions. GetSysPlan supplies the default filters. DataSource
 * returns a paged source built from two callbacks that read the same filter hash. One runs the
 * paged list procedure and the other runs the totals procedure. The two custom-field helpers run
 * one query per call against either the goods or the business-unit custom item table.
 */
using System;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using System.Data;
using D9.BLL.Login;
using D9.Interface.Model;
using StructureMap;
namespace D9.Report.Vip
{
    /// <summary>
    /// 会员消费汇总表
    /// </summary>
    [NeedLogin]
    public class VipConsumSummary : ReportParent
    {
        /// <summary>
        /// 初始化当前页面所要用到的面板控件参数
        /// 所有页面面板相关的Context对象赋值全部写到此函数中
        /// </summary>
        public override void InitializeContext()
        {
            //属性字段
            Context["Ppt1Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(D9.Model.ConfigKey.Ppt1Caption, "属性一");
            // The caption settings fall back to fixed labels when the setting has no value;
            // PropertyM is read with no fallback.
            Context["Ppt2Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(D9.Model.ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = D9.BLL.SysSet.ConfigData.GeteValue(D9.Model.ConfigKey.PropertyM);
            // GetCustom opens one connection for each of the five fields, and the ten
            // GetCustomName calls below open ten more, so each page load runs 15 separate queries.
            IHashObject Limit = GetCustom();
            //是否显示自定义字段
            Context["CustomLimit"] = Limit;//单据通用控件【商品自定义字段权限】
            // The same five flags are published both as the whole CustomLimit hash and as separate
            // booleans that ShowGoods reads.
            Context["GoodsCustom1"] = Limit.GetValue<bool>("GoodsCustom1", false);
            Context["GoodsCustom2"] = Limit.GetValue<bool>("GoodsCustom2", false);
            Context["GoodsCustom3"] = Limit.GetValue<bool>("GoodsCustom3", false);
            Context["GoodsCustom4"] = Limit.GetValue<bool>("GoodsCustom4", false);
            Context["GoodsCustom5"] = Limit.GetValue<bool>("GoodsCustom5", false);

            // Names without a prefix. When a field still has its default name, this gives e.g.
            // "自定义字段2".
            Context["GoodsC1Name"] = GetCustomName("P", 1);
            Context["GoodsC2Name"] = GetCustomName("P", 2);
            Context["GoodsC3Name"] = GetCustomName("P", 3);
            Context["GoodsC4Name"] = GetCustomName("P", 4);
            Context["GoodsC5Name"] = GetCustomName("P", 5);

            // With the "商品" prefix, a field that still has its default name becomes e.g.
            // "商品自定义字段2". A field renamed in the database gets the same stored name in both sets.
            Context["GoodsCap1Name"] = GetCustomName("P", 1, "商品");
            Context["GoodsCap2Name"] = GetCustomName("P", 2, "商品");
            Context["GoodsCap3Name"] = GetCustomName("P", 3, "商品");
            Context["GoodsCap4Name"] = GetCustomName("P", 4, "商品");
            Context["GoodsCap5Name"] = GetCustomName("P", 5, "商品");

            // Goods options appear when PropertyM converts to 1 or when at least one of the five
            // goods custom fields is shown.
            Context["ShowGoods"] = ((Convert.ToInt32(Context["PropertyM"]) == 1
                                    || Convert.ToBoolean(Context["GoodsCustom1"])
                                    || Convert.ToBoolean(Context["GoodsCustom2"])
                                    || Convert.ToBoolean(Context["GoodsCustom3"])
                                    || Convert.ToBoolean(Context["GoodsCustom4"])
                                    || Convert.ToBoolean(Context["GoodsCustom5"])));//单据通用控件【启用多属性模式、商品自定义字段】

            //权限
            Context["ViewLimit"] = OperatorLimit.GetLimit(2020310);
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            
        }
        /// <summary>
        /// 获取系统方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            IHashObject context = new HashObject();
            context["BillDateType"] = (int)BillDateType.BillDate;
            // The default range begins on the first day of the current month.
            context["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            context["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
            context["SaleBillOut"] = 1;
            context["SaleBillIn"] = 1;
            context["ExchangeBill"] = 1;
            context["VipCardMatch"] = 1;
            context["GoodsNoMatch"] = 1;
            context["GoodsNameMatch"] = 0;
            context["SummaryMatch"] = 0;
            context["DescriptionMatch"] = 0;
            context["RemarkMatch"] = 0;
            // 9 is also the value DataSource uses when GiftState is absent from the request.
            context["GiftState"] = 9;
            // Only the first grouping and first ordering are preset; the second ones fall back to
            // 0 and 1 in DataSource.
            context["CollectType1"] = 2;
            context["Layer1"] = 1;
            context["OrderType1"] = 5;
            context["OrderSeq1"] = (int)OrderSeq.Asc;
            // The plan stores false here, while DataSource passes 1 for Goods only when the key is
            // missing from the request.
            context["Goods"] = false;

            context["VipNameMatch"] = 0;
            context["CardHolderMatch"] = 0;
            context["TelMatch"] = 0;
            context["BarCodeMatch"] = 0;
            return context;
        }

        /// <summary>
        /// 设置是否使用自定义类型
        /// </summary>
        /// <returns></returns>
        private IHashObject GetCustom()
        {
            IHashObject com = new HashObject();
            com["GoodsCustom1"] = GetCustom("P", 1);
            com["GoodsCustom2"] = GetCustom("P", 2);
            com["GoodsCustom3"] = GetCustom("P", 3);
            com["GoodsCustom4"] = GetCustom("P", 4);
            com["GoodsCustom5"] = GetCustom("P", 5);
            return com;
        }

        /// <summary>
        /// 判断是否使用自定义字段
        /// </summary>
        /// <param name="type">类型:P-商品自定义字段</param>
        /// <param name="ID">ID:1-5</param>
        /// <returns></returns>
        private bool GetCustom(string type, int ID)
        {
            // Only type "P" queries the goods table; any other type queries the business-unit
            // table.
            bool IsShow = false;
            string custombsql = @"select IsShow from BD_Btype_CustomItem where CustItemID = @ID ";
            string custompsql = @"select IsShow from BD_Goods_CustomItem where CustItemID = @ID ";
            using (Task task = new Task(base.ConnectionString()))
            {
                // The id is bound as a parameter, and both queries use it.
                task.AddParameter("@ID", ID);
                if (type == "P")
                {
                    var row = task.ExecuteFirstRowSQL(custompsql);
                    // True only when a row exists and its IsShow converts to 1; no row means
                    // hidden.
                    IsShow = row != null && Convert.ToInt32(row["IsShow"]) == 1;
                }
                else
                {
                    var row = task.ExecuteFirstRowSQL(custombsql);
                    IsShow = row != null && Convert.ToInt32(row["IsShow"]) == 1;
                }
            }
            return IsShow;
        }

        /// <summary>
        /// 判断是否使用自定义字段
        /// </summary>
        /// <param name="type">类型:P-商品自定义字段</param>
        /// <param name="ID">ID:1-5</param>
        /// <param name="HeadName">前缀字段</param>
        /// <returns></returns>
        private string GetCustomName(string type, int ID,string HeadName = "")
        {
            // The default name is the fixed text followed by the id, e.g. ID 3 gives "自定义字段3".
            string name = "自定义字段" + ID;
            string custombsql = @"select CustItemName from BD_Btype_CustomItem where CustItemID = @ID ";
            string custompsql = @"select CustItemName from BD_Goods_CustomItem where CustItemID = @ID ";
            using (Task task = new Task(base.ConnectionString()))
            {
                task.AddParameter("@ID", ID);
                string strsql = "";
                if (type == "P")
                {
                    strsql = custompsql;
                }
                else
                {
                    strsql = custombsql;
                }
                DataRow dr = task.ExecuteFirstRowSQL(strsql);
                // With no row the default name is kept. A null CustItemName becomes an empty
                // string through DBNull.ToString, which does not equal the default and is used as
                // it is.
                string newName = dr != null ? dr["CustItemName"].ToString() : name;
                //自定义字段和预设值相同，表头自动加上[自定义字段]
                if (newName == name)
                {

                    // The prefix is added only when the name equals the default, so with HeadName
                    // "" the result is just the default name.
                    name = HeadName + name;
                }
                else
                {
                    name = newName;
                }
            }
            return name;
        }

        /// <summary>
        /// 获取数据源,用于刷新网格面板
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            // The first callback returns one page of rows wrapped in an IResultData; the second
            // returns the totals as a hash. Both read the request values in re with matching
            // defaults.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                // The result object comes from the StructureMap container, not from a direct
                // constructor.
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                //延长超时时间,以免用户时间过长而查询超时
                task.CommandTimeout = 600;
                //开始查询
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                // Paging falls back to page 1 with 15 rows.
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                // For the bill date type the end date is passed unchanged. For any other type one
                // second is added, e.g. an end time of 18:30:00 becomes 18:30:01.
                if(re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                else
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));//加1秒锁取到时分秒的时间
                task.AddParameter("@SaleBillOut", re.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", re.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@ExchangeBill", re.GetValue<int>("ExchangeBill", 1));
                task.AddParameter("@VipCardMatch", re.GetValue<int>("VipCardMatch", 1));
                task.AddParameter("@VipCardNO", re.GetValue<string>("VipCardNO", ""));
                task.AddParameter("@VipCardTypeID", re.GetValue<string>("VipCardTypeID", ""));
                task.AddParameter("@VipNameMatch", re.GetValue<int>("VipNameMatch", 0));
                task.AddParameter("@VipName", re.GetValue<string>("VipName", ""));
                task.AddParameter("@CardHolderMatch", re.GetValue<int>("CardHolderMatch", 0));
                task.AddParameter("@CardHolder", re.GetValue<string>("CardHolder", ""));
                task.AddParameter("@TelMatch", re.GetValue<int>("TelMatch", 0));
                task.AddParameter("@Tel", re.GetValue<string>("Tel", ""));
                // The id filters are passed as strings and default to empty.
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
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                // Privilege, grouping, ordering, Goods, Ppt and GoodsC options go only to the list
                // procedure; the totals callback does not send them.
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
                task.AddParameter("@OrderType1", re.GetValue<int>("OrderType1", 0));
                task.AddParameter("@OrderSeq1", re.GetValue<int>("OrderSeq1", 1));
                task.AddParameter("@OrderType2", re.GetValue<int>("OrderType2", 0));
                task.AddParameter("@OrderSeq2", re.GetValue<int>("OrderSeq2", 1));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                // The operator comes from the session, not from the request.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // Success is set before the procedure runs; the callback sets no failure value
                // itself.
                result.IsSuccess = true;
                DataTable ResultTable = task.ExecuteProcedure("UP_PD_QueryVipConsumSummaryList");
                //按照可用库存单位数转换数量
                if (ResultTable.Columns.Contains("Unit"))
                {
                    // The conversion runs only when the result has a Unit column.
                    ResultTable = Utils.ConvfactorData(ResultTable);
                }
                //解决Nothing报错
                if(ResultTable.Rows.Count == 1 &&ResultTable.Rows[0].IsNull("BSQty"))
                {
                    // A result of exactly one row with a null BSQty is replaced by an empty table
                    // with no columns and no rows.
                    ResultTable = new DataTable();
                }
                result.Data = ResultTable;
                return result;
            }, (re, task) =>
            {
                IHashObject data = new HashObject();
                // The totals query gets the same 600-second timeout as the list query.
                task.CommandTimeout = 600;
                // The date filters, including the extra second for non-bill date types, match the
                // list callback so the totals cover the same bills.
                task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                if (re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                else
                    task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));//加1秒锁取到时分秒的时间
                task.AddParameter("@SaleBillOut", re.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", re.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@ExchangeBill", re.GetValue<int>("ExchangeBill", 1));
                task.AddParameter("@VipCardMatch", re.GetValue<int>("VipCardMatch", 1));
                task.AddParameter("@VipCardNO", re.GetValue<string>("VipCardNO", ""));
                task.AddParameter("@VipCardTypeID", re.GetValue<string>("VipCardTypeID", ""));
                task.AddParameter("@VipNameMatch", re.GetValue<int>("VipNameMatch", 0));
                task.AddParameter("@VipName", re.GetValue<string>("VipName", ""));
                task.AddParameter("@CardHolderMatch", re.GetValue<int>("CardHolderMatch", 0));
                task.AddParameter("@CardHolder", re.GetValue<string>("CardHolder", ""));
                task.AddParameter("@TelMatch", re.GetValue<int>("TelMatch", 0));
                task.AddParameter("@Tel", re.GetValue<string>("Tel", ""));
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
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // Only the first row is read, and Rows[0] needs the procedure to return at least
                // one row.
                DataTable ResultTable = task.ExecuteProcedure("UP_PD_VipConsumSummaryListSum");
                // The six totals are copied by column name into the hash the grid uses for its
                // summary.
                data["BSQty"] = ResultTable.Rows[0]["BSQty"];
                data["SaleTotal"] = ResultTable.Rows[0]["SaleTotal"];
                data["CostTotal"] = ResultTable.Rows[0]["CostTotal"];
                data["Profit"] = ResultTable.Rows[0]["Profit"];
                data["GiftQty"] = ResultTable.Rows[0]["GiftQty"];
                data["ExchangeQty"] = ResultTable.Rows[0]["ExchangeQty"];
                return data;
            });
        }

        /// <summary>
        /// 初始化表格查询原件
        /// </summary>
        /// <param name="task"></param>
        public override void InitializeQuery(Task task)
        {

        }

        /// <summary>
        /// 获取打印模板的Id
        /// </summary>
        protected override int GetMenuId()
        {
            // This report uses menu 5005, apart from the 5002 used by the card type pages.
            return 5005;
        }
    }
}
