/*
 * Produces a paged VIP consumption detail report with a totals row, both read from stored
 * procedures that receive the same filter parameters. GetSysPlan supplies default filters and sort
 * order, starting from the first of the current month and sorting by card number, then posting
 * time. IniForm fills Context with property captions, the cost permission, the query panel layout
 * and the sortable columns. DataSource hands the pager three callbacks: a ClickFlag check, a
 * detail query that post-processes each row of UP_PD_VipConsumDetail, and a totals query on
 * UP_PD_VipConsumDetailSum. AddParams maps request keys to procedure parameters for both queries.
 */
namespace D9.Report.Vip
{
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using System;
    using System.Data;


    using Galbenia.Web;
    using D9.BLL;
    using Script = Galbenia.Web.Script;
    using D9.Interface.Model;
    using D9.BLL.Login;
    using D9.BLL.SysSet;
    using D9.Model;

    [NeedLogin]
    public class VipConsumDetail : ReportParent
    {
        public override void InitializeContext()
        {
            IniForm();
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // First callback: returns true only when the request hash contains ClickFlag. IniForm
            // derives QueryFlag from the same key.
            GridSpPagerSource source = new GridSpPagerSource(pageParams
                , delegate(IHashObject param, Script.DbHelper task)
                {
                    return param.ContainsKey("ClickFlag");
                }
                , delegate(IHashObject param, Script.DbHelper task)
                {
                    // 执行存储过程
                    IResultData data = StructureMap.ObjectFactory.GetInstance<IResultData>();

                    // Paging and the two sort keys apply only to the detail query; the totals
                    // callback passes neither.
                    task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));

                    task.AddParameter("@orderType1", param.GetValue<string>("orderType1", "VipCardNO"));
                    task.AddParameter("@OrderSeq1", param.GetValue<int>("OrderSeq1", 1));
                    task.AddParameter("@orderType2", param.GetValue<string>("orderType2", "PosTime"));
                    task.AddParameter("@OrderSeq2", param.GetValue<int>("OrderSeq2", 1));
                    // The long command timeout is set on this query only; the totals query keeps
                    // the helper's default.
                    task.CommandTimeout = 1500;
                    AddParams(task, param);

                    DataTable da = task.ExecuteProcedure("UP_PD_VipConsumDetail");

                    if (da != null)
                    {
                        // ExchangeQty is added here, so it is not part of the procedure's result.
                        // Rows not matched below keep DBNull in it.
                        da.Columns.Add("ExchangeQty", typeof(decimal));
                        foreach (DataRow dr in da.Rows)
                        {
                            //检查实际过期日期
                            if (Convert.ToDateTime(dr["EndDate"]).Date < DateTime.Now.Date)
                            {
                                // A card whose EndDate falls before today is shown with status 4,
                                // whatever status the procedure returned. Only the date parts are
                                // compared, so a card ending today keeps its status.
                                dr["Status"] = 4;
                            }

                            // Only rows with BillTypeID 600 copy Qty into ExchangeQty. For
                            // example, such a row with Qty 3 shows ExchangeQty 3.
                            if (Convert.ToInt32(dr["BillTypeID"]) == 600)
                            {
                                dr["ExchangeQty"] = dr["Qty"];
                            }
                        }

                        // Conversion runs on the whole table after the status and ExchangeQty
                        // changes, and its result replaces da.
                        da = Utils.ConvfactorData(da);
                    }

                    data.Data = da;

                    return data;
                }
                , delegate(IHashObject param, Script.DbHelper task)
                {
                    // 合计数据
                    AddParams(task, param);
                    // Uses the same filters as the detail query, without paging or sort
                    // parameters.
                    DataTable da = task.ExecuteProcedure("UP_PD_VipConsumDetailSum");
                    IHashObject sum = new HashObject();

                    if (da == null)
                    {
                        // A null table yields an empty hash rather than null.
                        return sum;
                    }

                    // Only the first row is read. Each column becomes a key named after the
                    // column; for example, a column Qty holding 12 gives sum[Qty] = 12.
                    foreach (DataColumn dc in da.Columns)
                    {
                        sum[dc.ColumnName] = da.Rows[0][dc.ColumnName];
                    }

                    return sum;
                });

            return source;
        }

        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            return 5006;
        }

        public override IHashObject GetSysPlan()
        {
            HashObject sysPlan = new HashObject();

            // The sort keys are also written into pageParams, so they appear in the page
            // parameters as well as in the returned plan.
            pageParams["orderType1"] = "VipCardNO";
            pageParams["orderType2"] = "PosTime";

            sysPlan["DateType"] = 0;
            // The default range starts at midnight on day 1 of the current month. The end comes
            // from Utils.GetEndDate applied to today.
            sysPlan["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            sysPlan["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
            sysPlan["SaleBill"] = true;
            sysPlan["SaleBackBill"] = true;
            sysPlan["ExchangeBill"] = true;
            sysPlan["VipCardNOMatch"] = 1;
            sysPlan["VipNameMatch"] = 0;
            sysPlan["CardHolderMatch"] = 0;
            sysPlan["TelMatch"] = 0;
            sysPlan["UserCodeMatch"] = 1;
            sysPlan["FullNameMatch"] = 0;
            sysPlan["BarCodeMatch"] = 0;
            sysPlan["GiftFlag"] = 0;

            sysPlan["orderType1"] = "VipCardNO";
            sysPlan["orderType2"] = "PosTime";
            // Both sort sequences default to OrderSeq.Asc. It is stored as its int value because
            // DataSource reads OrderSeq1 and OrderSeq2 with GetValue<int>.
            sysPlan["OrderSeq1"] = (int)OrderSeq.Asc;
            sysPlan["OrderSeq2"] = (int)OrderSeq.Asc;

            return sysPlan;
        }

        private static void AddParams(Script.DbHelper task, IHashObject param)
        {
            // Shared by the detail and totals callbacks so both queries filter identically. Every
            // key falls back to a default when it is missing.
            int dateType = param.GetValue<int>("DateType", 0);

            task.AddParameter("@DateType", dateType);
            task.AddParameter("@BeginDate", param.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
            DateTime endDate = param.GetValue<DateTime>("BillEndDate", DateTime.Now.Date);

            // For DateType 0 the end bound is sent as given. For any other type it is moved one
            // second later; for example, an end of 18:00:00 becomes 18:00:01. Both bounds fall
            // back to today at midnight.
            if (dateType != 0)
            {
                // 过账日期、审核日期查询截止日期
                endDate = endDate.AddSeconds(1);
            }

            task.AddParameter("@EndDate", endDate);
            task.AddParameter("@SaleBill", param.GetValue<int>("SaleBill", 1));
            task.AddParameter("@SaleBackBill", param.GetValue<int>("SaleBackBill", 1));
            task.AddParameter("@ExchangeBill", param.GetValue<int>("ExchangeBill", 1));

            task.AddParameter("@VipCardNO", param.GetValue<string>("VipCardNO", ""));
            task.AddParameter("@VipCardNOMatch", param.GetValue<int>("VipCardNOMatch", 1));
            task.AddParameter("@VipCardTypeID", param.GetValue<string>("VipCardTypeID", string.Empty));
            task.AddParameter("@VipName", param.GetValue<string>("VipName", ""));
            task.AddParameter("@VipNameMatch", param.GetValue<int>("VipNameMatch", 0));
            task.AddParameter("@CardHolder", param.GetValue<string>("CardHolder", ""));
            task.AddParameter("@CardHolderMatch", param.GetValue<int>("CardHolderMatch", 0));

            task.AddParameter("@Tel", param.GetValue<string>("Tel", ""));
            task.AddParameter("@TelMatch", param.GetValue<int>("TelMatch", 0));

            task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
            task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
            task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
            task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
            task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));

            task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
            task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 0));
            task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
            task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 0));
            task.AddParameter("@BarCode", param.GetValue<string>("BarCode", string.Empty));
            task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));

            task.AddParameter("@GiftFlag", param.GetValue<int>("GiftFlag", 0));
            task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
            task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));

            // The operator ID comes from the session, not from the request hash.
            task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);

            task.AddParameter("@Ppt1", param.GetValue<string>("Ppt1", ""));
            task.AddParameter("@Ppt1Match", param.GetValue<int>("Ppt1Match", 0));
            task.AddParameter("@Ppt2", param.GetValue<string>("Ppt2", ""));
            task.AddParameter("@Ppt2Match", param.GetValue<int>("Ppt2Match", 0));

            task.AddParameter("@ClassID1", param.GetValue<int>("ClassID1", 0));
            task.AddParameter("@ClassType1", param.GetValue<int>("ClassType1", 0));
            task.AddParameter("@ClaseFlag1", param.GetValue<int>("ClaseFlag1", 0));
            task.AddParameter("@ClassID2", param.GetValue<int>("ClassID2", 0));
            task.AddParameter("@ClassType2", param.GetValue<int>("ClassType2", 0));
            task.AddParameter("@ClaseFlag2", param.GetValue<int>("ClaseFlag2", 0));

            task.AddParameter("@GoodsDataFile1", param.GetValue<string>("GoodsDataFile1", ""));
            task.AddParameter("@GoodsDataFile2", param.GetValue<string>("GoodsDataFile2", ""));
            task.AddParameter("@GoodsDataFile3", param.GetValue<string>("GoodsDataFile3", ""));
            task.AddParameter("@GoodsDataFile4", param.GetValue<string>("GoodsDataFile4", ""));
            task.AddParameter("@GoodsDataFile5", param.GetValue<string>("GoodsDataFile5", ""));

            // These parameters read the request keys GoodsC1 to GoodsC5, not keys named
            // GoodsCFlag.
            task.AddParameter("@GoodsCFlag1", param.GetValue<int>("GoodsC1", 0));
            task.AddParameter("@GoodsCFlag2", param.GetValue<int>("GoodsC2", 0));
            task.AddParameter("@GoodsCFlag3", param.GetValue<int>("GoodsC3", 0));
            task.AddParameter("@GoodsCFlag4", param.GetValue<int>("GoodsC4", 0));
            task.AddParameter("@GoodsCFlag5", param.GetValue<int>("GoodsC5", 0));
        }

        private void IniForm()
        {  
            // Captions use the given Chinese defaults as fallback arguments. PropertyM is true
            // only when its config value is 1.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1;

            // 是否有成本明细查看权限
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            // QueryFlag is true when ClickFlag is absent, and the grid then loses 265 from
            // DefaultWidth; for example, 1200 becomes 935. With ClickFlag present, the grid gets
            // the full width.
            bool queryFlag = pageParams.ContainsKey("ClickFlag") ? false : true;
            Context["QueryFlag"] = queryFlag;
            Context["GridWidth"] = Convert.ToInt32(Context["DefaultWidth"]) - (queryFlag ? 265 : 0);

            // This must run after CostLimit is stored, because InitOrderItems reads it from
            // Context.
            this.InitOrderItems();
        }

        private void InitOrderItems()
        {
            // Each entry has the form column=caption, and entries are separated by commas.
            string items = "VipCardNO=会员卡号,TypeName=会员卡类型,VipName=会员名称,BillCode=单据编号,BillTypeID=单据类型,BillDate=业务日期";
            items += ",CreateTime=制单日期,PosTime=过账日期,BTypeCode=往来单位编号,BTypeName=往来单位名称,GoodsNo=商品编号";
            items += ",GoodsName=商品名称,Qty=数量,Price=单价,Total=金额,Discount=折扣,DiscPrice=折后单价,DiscTotal=折后金额";

            // Cost and profit columns are offered for sorting only when the cost permission check
            // returned true.
            if (Convert.ToBoolean(Context["CostLimit"]))
            {
                items += ",CostPrice=成本单价,GoodsCostTotal=成本金额,Profit=毛利,ProfitMargin=毛利率";
            }

            Context["ListOrderItems"] = items;
        }
    }
}
