/*
 * Builds a sales-detail search report page. It fills the page context with captions, layout width,
 * permission and configuration flags and merged custom-field lists, supplies a default search
 * plan, and serves grid data through a pager source. Control runs from InitializeContext into
 * IniForm and CustomBillType, then through the CustomSettings hook. Grid requests go through
 * DataSource, whose delegates read the request parameter hash and pick either the order-detail
 * procedures (a nonzero DID) or the general sales-detail ones, returning page rows or a one-row
 * totals hash. GetSysPlan seeds the search form, either echoing the incoming parameters or setting
 * month-to-date defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.BLL;
using Galbenia.Web.Script;
using D9.BLL.SysSet;
using System.Data;
using Galbenia.Task;
using StructureMap;
using D9.Interface.Model;
using D9.Model;

namespace D9.Report.Sale
{
    /// <summary>
    /// Context, pageParams and the Get* helpers used below are not declared in this class and are
    /// inherited through ReportParent.
    /// </summary>
    [NeedLogin]
    public class SaleDetailsSearch : ReportParent
    {
        /// <summary>
        /// Fills Context in a fixed order. IniForm runs first, then the CustomSettings hook; its
        /// entries are copied over Context, so a hook key with the same name replaces the value
        /// IniForm set. The formula object is added last, for the client.
        /// </summary>
        public override void InitializeContext()
        {
            IniForm();
            // settings starts empty on each call, so if CustomSettings adds nothing, the loop
            // below changes no Context entry.
            Dictionary<string, object> settings = new Dictionary<string, object>();
            CustomSettings(settings);
            foreach (KeyValuePair<string, object> keyValuePair in settings)
            {
                Context[keyValuePair.Key] = keyValuePair.Value;
            }

            // GetFormula is called with a fixed id, and its result reaches the client under the
            // key "formula".
            IHashObject formula = GetFormula(2003);
            AddClientContext("formula", formula);
        }
        /// <summary>
        /// Sets page-level display values. Each caption falls back to the given default text when
        /// its config key has no value. PropertyM becomes true only when the stored integer equals
        /// 1.
        /// </summary>
        private void IniForm()
        {
            Context["Ppt1Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] =  D9.BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.PropertyM) == 1;
            // The presence of ClickFlag, not its value, selects the layout. With ClickFlag,
            // QueryFlag is false and the grid takes the whole client width; without it, QueryFlag
            // is true and 265 is taken off. Example: if GetClientWidth(1000) yields 1200, the
            // width becomes 1200 - 245 - 20 = 935.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                Context["QueryFlag"] = false;
                Context["GridWidth"] = Context.GetClientWidth(1000);
            }
            else
            {
                Context["QueryFlag"] = true;
                Context["GridWidth"] = Context.GetClientWidth(1000) - 245 - 20;
            }
            // CostLimit holds whatever OperatorLimit.GetLimit returns for this fixed id.
            Context["CostLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            // Title comes from the page parameters when present, else from the default title text.
            Context["Title"] = pageParams.GetValue("Title", "销售明细查询");
            Context["UseBtypeCode"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode, false);
            Context["AllowQueryHisData"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false);
            // CustomBillType writes CustomHeadItems and CustomBodyItems, so these keys exist
            // before the CustomSettings hook runs and can be replaced by it.
            CustomBillType();
        }
        /// <summary>
        /// Builds two comma-separated key=value strings of custom fields: one for the head (second
        /// argument 0) and one for the body (second argument 1). For each, the settings from id 201
        /// are the base. Any key present only in the id 202 set is added, and keys already in the
        /// 201 set keep their value.
        /// </summary>
        public void CustomBillType()
        {
            IHashObject headSettings = GetBillCustomSettings(201, 0);
            IDictionary<string, object> defHeadSettings = GetBillCustomSettings(202, 0);
            // Example: head settings {A=1} with defaults {A=9, B=2} merge to {A=1, B=2}, so
            // CustomHeadItems becomes "A=1,B=2" in the enumeration order of headSettings. The
            // merge adds entries into the object returned by GetBillCustomSettings.
            foreach (var keyValue in defHeadSettings)
            {
                if (!headSettings.ContainsKey(keyValue.Key))
                    headSettings.Add(keyValue);
            }
            // Each entry is appended with a trailing comma, which TrimEnd then removes. With no
            // entries the result is the empty string. Values are written in their string form, so
            // a null value gives "Key=".
            var headSettingstr = "";
            foreach (var item in headSettings)
            {
                headSettingstr += item.Key + "=" + item.Value + ",";
            }

            Context["CustomHeadItems"] = headSettingstr.TrimEnd(',');
            // Same merge and join as the head section, applied to the body settings; the result is
            // stored as CustomBodyItems.
            IHashObject footSettings = GetBillCustomSettings(201, 1);
            IDictionary<string, object> defFootSettings = GetBillCustomSettings(202, 1);
            foreach (var keyValue in defFootSettings)
            {
                if (!footSettings.ContainsKey(keyValue.Key))
                    footSettings.Add(keyValue);
            }
            var footSettingstr = "";
            foreach (var item in footSettings)
            {
                footSettingstr += item.Key + "=" + item.Value + ",";
            }
            Context["CustomBodyItems"] = footSettingstr.TrimEnd(',');
        }
        /// <summary>
        /// Returns a one-element list holding a fixed module id.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 20031 };
        }
        /// <summary>
        /// Returns a pager source built from three delegates over the request parameters and a
        /// Task. The first reports whether the query may run and is true only when ClickFlag is
        /// present, so a request without it runs neither procedure. The second returns one page of
        /// detail rows, the third a single hash of totals. Both pick a branch the same way: a DID
        /// key with a nonzero integer value selects the order-detail procedures, anything else the
        /// general sales-detail ones.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                return param.ContainsKey("ClickFlag");
            }, (param, task) =>
            {
                // A fresh result object from the StructureMap container; its Data is set to the
                // table after the procedure runs.
                IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                DataTable data = null;
                // Page number and size default to 1 and 15 when absent and are sent in both
                // branches.
                task.AddParameter("@pageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue("PageSize", 15));
                // A DID that is 0 or missing falls through to the filtered search below, so DID=0
                // behaves as no DID.
                if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                {
                    task.AddParameter("@AuQtyFlag", param.GetValue("AuQtyFlag", 0));
                    task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                    task.AddParameter("@OperatorID", D9.BLL.SessionManager.GetLoginUser().UserId);
                    // With AuQtyFlag equal to 1, the procedure result is passed through
                    // D9.Utils.ConvfactorData before use; otherwise the table is used as returned.
                    // The flag is also sent to the procedure itself.
                    if (param.GetValue("AuQtyFlag", 0) == 1)
                    {
                        data = D9.Utils.ConvfactorData(task.ExecuteProcedure("UP_PD_QueryOrdSaleDetails"));
                    }
                    else
                    {
                        data = task.ExecuteProcedure("UP_PD_QueryOrdSaleDetails");
                        
                    }
                }
                else
                {
                    // Only the filtered search sets this longer command timeout; the DID branch
                    // keeps the task's existing timeout.
                    task.CommandTimeout = 1500;
                task.AddParameter("@DateType", param.GetValue("DateType", 0));
                task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date));
                // DateType 0 sends BillEndDate unchanged, and any other value adds one second to
                // it. Example: an end value of 23:59:59 becomes midnight of the next day, and a
                // midnight value becomes 00:00:01. Begin and end both default to today at midnight
                // when absent.
                if (param.GetValue("DateType", 0) == 0)//正常日期
                {
                    task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date));
                }
                else//实时日期
                {
                    task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date).AddSeconds(1));
                }
                // Both bill flags default to 1 when absent; GetSysPlan's default plan sets them to
                // true.
                task.AddParameter("@SaleBill", param.GetValue("SaleBill", 1));
                task.AddParameter("@SaleBackBill", param.GetValue("SaleBackBill", 1));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                task.AddParameter("@GoodsID", param.GetValue("GoodsID", ""));
                // Text filters come in pairs: the value (default empty) and its ...Match integer
                // (default 0). Both are sent to the procedure, which applies them.
                task.AddParameter("@BillCode", param.GetValue("BillCode", ""));
                task.AddParameter("@BillCodeMatch", param.GetValue("BillCodeMatch", 0));
                task.AddParameter("@UserCode", param.GetValue("UserCode", ""));
                task.AddParameter("@UserCodeMatch", param.GetValue("UserCodeMatch", 0));
                task.AddParameter("@FullName", param.GetValue("FullName", ""));
                task.AddParameter("@FullNameMatch", param.GetValue("FullNameMatch", 0));
                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", param.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                task.AddParameter("@Ppt1", param.GetValue("Ppt1", ""));
                task.AddParameter("@Ppt1Match", param.GetValue("Ppt1Match", 0));
                task.AddParameter("@Ppt2", param.GetValue("Ppt2", ""));
                task.AddParameter("@Ppt2Match", param.GetValue("Ppt2Match", 0));
                task.AddParameter("@Summary", param.GetValue("Summary", ""));
                task.AddParameter("@SummaryMatch", param.GetValue("SummaryMatch", 0));
                task.AddParameter("@Description", param.GetValue("Description", ""));
                task.AddParameter("@DescriptionMatch", param.GetValue("DescriptionMatch", 0));
                task.AddParameter("@Remark", param.GetValue("Remark", ""));
                task.AddParameter("@RemarkMatch", param.GetValue("RemarkMatch", 0));
                task.AddParameter("@GiftFlag", param.GetValue("GiftFlag", 0));
                task.AddParameter("@BillState", param.GetValue("BillState", 0));
                // Sort columns default to CreateTime, then GoodsNo, with OrderSeq values of 0.
                // GetSysPlan supplies PosTime and ascending order, so these defaults apply only
                // when a request omits the keys.
                task.AddParameter("@orderType1", param.GetValue("orderType1", "CreateTime"));
                task.AddParameter("@OrderSeq1", param.GetValue("OrderSeq1", 0));
                task.AddParameter("@orderType2", param.GetValue("orderType2", "GoodsNo"));
                task.AddParameter("@OrderSeq2", param.GetValue("OrderSeq2", 0));
                task.AddParameter("@AuQtyFlag", param.GetValue("AuQtyFlag", 0));
                task.AddParameter("@IsRedFlag", param.GetValue("IsRedFlag", 0));
                // The operator id comes from the current session's login user, not from the
                // request parameters.
                task.AddParameter("@OperatorID", D9.BLL.SessionManager.GetLoginUser().UserId);
                // Two class filters, each sent as an id, a type and a flag, all defaulting to 0.
                task.AddParameter("@ClassID1", param.GetValue("ClassID1", 0));
                task.AddParameter("@ClassType1", param.GetValue("ClassType1", 0));
                task.AddParameter("@ClaseFlag1", param.GetValue("ClaseFlag1", 0));
                task.AddParameter("@ClassID2", param.GetValue("ClassID2", 0));
                task.AddParameter("@ClassType2", param.GetValue("ClassType2", 0));
                task.AddParameter("@ClaseFlag2", param.GetValue("ClaseFlag2", 0));
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                // ClickFlag is also forwarded as a value defaulting to 0, although the first
                // delegate checks only its presence.
                task.AddParameter("@ClickFlag", param.GetValue("ClickFlag", 0));

                // Five goods data-file values and five goods flags are sent. The request keys
                // GoodsC1..GoodsC5 feed the procedure parameters @GoodsCFlag1..@GoodsCFlag5.
                task.AddParameter("@GoodsDataFile1", param.GetValue("GoodsDataFile1", ""));
                task.AddParameter("@GoodsDataFile2", param.GetValue("GoodsDataFile2", ""));
                task.AddParameter("@GoodsDataFile3", param.GetValue("GoodsDataFile3", ""));
                task.AddParameter("@GoodsDataFile4", param.GetValue("GoodsDataFile4", ""));
                task.AddParameter("@GoodsDataFile5", param.GetValue("GoodsDataFile5", ""));
                task.AddParameter("@GoodsCFlag1", param.GetValue("GoodsC1", 0));
                task.AddParameter("@GoodsCFlag2", param.GetValue("GoodsC2", 0));
                task.AddParameter("@GoodsCFlag3", param.GetValue("GoodsC3", 0));
                task.AddParameter("@GoodsCFlag4", param.GetValue("GoodsC4", 0));
                task.AddParameter("@GoodsCFlag5", param.GetValue("GoodsC5", 0));

                // Same pattern for the Btype group: the request keys BtypeC1..BtypeC5 feed
                // @BtypeCFlag1..@BtypeCFlag5.
                task.AddParameter("@BtypeDataFile1", param.GetValue("BtypeDataFile1", ""));
                task.AddParameter("@BtypeDataFile2", param.GetValue("BtypeDataFile2", ""));
                task.AddParameter("@BtypeDataFile3", param.GetValue("BtypeDataFile3", ""));
                task.AddParameter("@BtypeDataFile4", param.GetValue("BtypeDataFile4", ""));
                task.AddParameter("@BtypeDataFile5", param.GetValue("BtypeDataFile5", ""));
                task.AddParameter("@BtypeCFlag1", param.GetValue("BtypeC1", 0));
                task.AddParameter("@BtypeCFlag2", param.GetValue("BtypeC2", 0));
                task.AddParameter("@BtypeCFlag3", param.GetValue("BtypeC3", 0));
                task.AddParameter("@BtypeCFlag4", param.GetValue("BtypeC4", 0));
                task.AddParameter("@BtypeCFlag5", param.GetValue("BtypeC5", 0));

                // Head and body custom-field filters, each a type, a match mode and a value; the
                // head value is read from the key CustomHeade.
                task.AddParameter("@CustomHeadType",param.GetValue("CustomHeadType", ""));
                task.AddParameter("@CustomHeadMatch",param.GetValue("CustomHeadMatch", 0));
                task.AddParameter("@CustomHeade",param.GetValue("CustomHeade", ""));
                task.AddParameter("@CustomBodyType",param.GetValue("CustomBodyType", ""));
                task.AddParameter("@CustomBodyMatch",param.GetValue("CustomBodyMatch", 0));
                task.AddParameter("@CustomBody",param.GetValue("CustomBody", ""));
                // Same conversion rule as in the DID branch: AuQtyFlag 1 runs the result through
                // ConvfactorData.
                if (param.GetValue("AuQtyFlag", 0) == 1)
                    {
                        data = D9.Utils.ConvfactorData(task.ExecuteProcedure("UP_PD_QuerySaleDetails"));
                    }
                    else
                    {
                        data = task.ExecuteProcedure("UP_PD_QuerySaleDetails");
                    }
                }
                // Both branches end here; ReportParent.AddCustVal is applied to the table before
                // it is wrapped in the result.
                ReportParent.AddCustVal(data);
                resultData.Data = data;
                return resultData;
            }, (param, task) =>
            {
                // The totals delegate returns a hash of sums read from the first row of the
                // summary procedure's result.
                DataTable data = null;
                    var resultData = ObjectFactory.GetInstance<IResultData>();
                    IHashObject temp = new HashObject();
                // The DID branch passes only the DID to the order summary procedure. Neither
                // summary branch sends AuQtyFlag or calls ConvfactorData.
                if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                {
                    task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                    data = task.ExecuteProcedure("UP_PD_OrdSaleDetailsSum");
                }
                else
                {
                    task.AddParameter("@DateType", param.GetValue("DateType", 0));
                // Here the dates default to strings: the first day of the current month for the
                // start, and today's date for the end, each formatted by ToString.
                task.AddParameter("@BeginDate", param.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@SaleBill", param.GetValue("SaleBill", 1));
                task.AddParameter("@SaleBackBill", param.GetValue("SaleBackBill", 1));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                task.AddParameter("@GoodsID", param.GetValue("GoodsID", ""));
                task.AddParameter("@BillCode", param.GetValue("BillCode", ""));
                task.AddParameter("@BillCodeMatch", param.GetValue("BillCodeMatch", 0));
                task.AddParameter("@UserCode", param.GetValue("UserCode", ""));
                task.AddParameter("@UserCodeMatch", param.GetValue("UserCodeMatch", 0));
                task.AddParameter("@FullName", param.GetValue("FullName", ""));
                task.AddParameter("@FullNameMatch", param.GetValue("FullNameMatch", 0));
                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", param.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                task.AddParameter("@Ppt1", param.GetValue("Ppt1", ""));
                task.AddParameter("@Ppt1Match", param.GetValue("Ppt1Match", 0));
                task.AddParameter("@Ppt2", param.GetValue("Ppt2", ""));
                task.AddParameter("@Ppt2Match", param.GetValue("Ppt2Match", 0));
                task.AddParameter("@Summary", param.GetValue("Summary", ""));
                task.AddParameter("@SummaryMatch", param.GetValue("SummaryMatch", 0));
                task.AddParameter("@Description", param.GetValue("Description", ""));
                task.AddParameter("@DescriptionMatch", param.GetValue("DescriptionMatch", 0));
                task.AddParameter("@Remark", param.GetValue("Remark", ""));
                task.AddParameter("@RemarkMatch", param.GetValue("RemarkMatch", 0));
                task.AddParameter("@GiftFlag", param.GetValue("GiftFlag", 0));
                task.AddParameter("@BillState", param.GetValue("BillState", 0));
                // Unlike the row query, this call sends no page, sort or AuQtyFlag parameters.
                task.AddParameter("@IsRedFlag", param.GetValue("IsRedFlag", 0));
                task.AddParameter("@OperatorID", D9.BLL.SessionManager.GetLoginUser().UserId);
                task.AddParameter("@ClassID1", param.GetValue("ClassID1", 0));
                task.AddParameter("@ClassType1", param.GetValue("ClassType1", 0));
                task.AddParameter("@ClaseFlag1", param.GetValue("ClaseFlag1", 0));
                task.AddParameter("@ClassID2", param.GetValue("ClassID2", 0));
                task.AddParameter("@ClassType2", param.GetValue("ClassType2", 0));
                task.AddParameter("@ClaseFlag2", param.GetValue("ClaseFlag2", 0));
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                task.AddParameter("@ClickFlag", param.GetValue("ClickFlag", 0));

                task.AddParameter("@GoodsDataFile1", param.GetValue("GoodsDataFile1", ""));
                task.AddParameter("@GoodsDataFile2", param.GetValue("GoodsDataFile2", ""));
                task.AddParameter("@GoodsDataFile3", param.GetValue("GoodsDataFile3", ""));
                task.AddParameter("@GoodsDataFile4", param.GetValue("GoodsDataFile4", ""));
                task.AddParameter("@GoodsDataFile5", param.GetValue("GoodsDataFile5", ""));
                task.AddParameter("@GoodsCFlag1", param.GetValue("GoodsC1", 0));
                task.AddParameter("@GoodsCFlag2", param.GetValue("GoodsC2", 0));
                task.AddParameter("@GoodsCFlag3", param.GetValue("GoodsC3", 0));
                task.AddParameter("@GoodsCFlag4", param.GetValue("GoodsC4", 0));
                task.AddParameter("@GoodsCFlag5", param.GetValue("GoodsC5", 0));

                task.AddParameter("@BtypeDataFile1", param.GetValue("BtypeDataFile1", ""));
                task.AddParameter("@BtypeDataFile2", param.GetValue("BtypeDataFile2", ""));
                task.AddParameter("@BtypeDataFile3", param.GetValue("BtypeDataFile3", ""));
                task.AddParameter("@BtypeDataFile4", param.GetValue("BtypeDataFile4", ""));
                task.AddParameter("@BtypeDataFile5", param.GetValue("BtypeDataFile5", ""));
                task.AddParameter("@BtypeCFlag1", param.GetValue("BtypeC1", 0));
                task.AddParameter("@BtypeCFlag2", param.GetValue("BtypeC2", 0));
                task.AddParameter("@BtypeCFlag3", param.GetValue("BtypeC3", 0));
                task.AddParameter("@BtypeCFlag4", param.GetValue("BtypeC4", 0));
                task.AddParameter("@BtypeCFlag5", param.GetValue("BtypeC5", 0));

                task.AddParameter("@CustomHeadType",param.GetValue("CustomHeadType", ""));
                task.AddParameter("@CustomHeadMatch",param.GetValue("CustomHeadMatch", 0));
                task.AddParameter("@CustomHeade",param.GetValue("CustomHeade", ""));
                task.AddParameter("@CustomBodyType",param.GetValue("CustomBodyType", ""));
                task.AddParameter("@CustomBodyMatch",param.GetValue("CustomBodyMatch", 0));
                task.AddParameter("@CustomBody",param.GetValue("CustomBody", ""));
                    data = task.ExecuteProcedure("UP_PD_SaleDetailsSum");
                }
                    // Only row 0 is read. Fixed columns are copied under renamed keys: Qty goes to
                    // BSQty, TaxTotal to Tax, TaxTotalTotal to TaxTotal, and DeputyUnitQtyTotal to
                    // DeputyUnitQty. These eight columns must exist in the result, because the
                    // DataRow indexer throws for an unknown column name.
                    temp.Add("BSQty", data.Rows[0]["Qty"]);
                    temp.Add("Total", data.Rows[0]["Total"]);
                    temp.Add("DiscTotal", data.Rows[0]["DiscTotal"]);
                    temp.Add("GoodsCostTotal", data.Rows[0]["GoodsCostTotal"]);
                    temp.Add("Profit", data.Rows[0]["Profit"]);
                    temp.Add("Tax", data.Rows[0]["TaxTotal"]);
                    temp.Add("TaxTotal", data.Rows[0]["TaxTotalTotal"]);
                    temp.Add("DeputyUnitQty", data.Rows[0]["DeputyUnitQtyTotal"]);
                // The custom numeric columns are optional. A column missing from the result gives
                // an empty string under its key instead of an exception. Indexer assignment is
                // used, so a repeated key would overwrite rather than throw.
                temp["IndexNumberDefined1"] = data.Columns.Contains("IndexNumberDefined1") ?  data.Rows[0]["IndexNumberDefined1"]  : "";
                temp["IndexNumberDefined2"] = data.Columns.Contains("IndexNumberDefined2") ?  data.Rows[0]["IndexNumberDefined2"]  : "";
                temp["IndexNumberDefined3"] = data.Columns.Contains("IndexNumberDefined3") ?  data.Rows[0]["IndexNumberDefined3"]  : "";
                temp["IndexNumberDefined4"] = data.Columns.Contains("IndexNumberDefined4") ?  data.Rows[0]["IndexNumberDefined4"]  : "";
                temp["IndexNumberDefined5"] = data.Columns.Contains("IndexNumberDefined5") ?  data.Rows[0]["IndexNumberDefined5"]  : "";
                temp["IndexNumberDefined6"] = data.Columns.Contains("IndexNumberDefined6") ? data.Rows[0]["IndexNumberDefined6"] : "";
                temp["IndexNumberDefined7"] = data.Columns.Contains("IndexNumberDefined7") ? data.Rows[0]["IndexNumberDefined7"] : "";
                temp["IndexNumberDefined8"] = data.Columns.Contains("IndexNumberDefined8") ? data.Rows[0]["IndexNumberDefined8"] : "";
                temp["IndexNumberDefined9"] = data.Columns.Contains("IndexNumberDefined9") ? data.Rows[0]["IndexNumberDefined9"] : "";
                temp["IndexNumberDefined10"] = data.Columns.Contains("IndexNumberDefined10") ? data.Rows[0]["IndexNumberDefined10"] : "";
                temp["DetailNumberDefined1"] = data.Columns.Contains("DetailNumberDefined1") ? data.Rows[0]["DetailNumberDefined1"] : "";
                temp["DetailNumberDefined2"] = data.Columns.Contains("DetailNumberDefined2") ? data.Rows[0]["DetailNumberDefined2"] : "";
                temp["DetailNumberDefined3"] = data.Columns.Contains("DetailNumberDefined3") ? data.Rows[0]["DetailNumberDefined3"] : "";
                temp["DetailNumberDefined4"] = data.Columns.Contains("DetailNumberDefined4") ? data.Rows[0]["DetailNumberDefined4"] : "";
                temp["DetailNumberDefined5"] = data.Columns.Contains("DetailNumberDefined5") ? data.Rows[0]["DetailNumberDefined5"] : "";
                temp["DetailNumberDefined6"] = data.Columns.Contains("DetailNumberDefined6") ? data.Rows[0]["DetailNumberDefined6"] : "";
                temp["DetailNumberDefined7"] = data.Columns.Contains("DetailNumberDefined7") ? data.Rows[0]["DetailNumberDefined7"] : "";
                temp["DetailNumberDefined8"] = data.Columns.Contains("DetailNumberDefined8") ? data.Rows[0]["DetailNumberDefined8"] : "";
                temp["DetailNumberDefined9"] = data.Columns.Contains("DetailNumberDefined9") ? data.Rows[0]["DetailNumberDefined9"] : "";
                temp["DetailNumberDefined10"] = data.Columns.Contains("DetailNumberDefined10") ? data.Rows[0]["DetailNumberDefined10"] : "";
                return temp;
            });
        }

        /// <summary>
        /// Empty override; nothing is added to the task here.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }
        /// <summary>
        /// Returns a fixed menu id to the base class.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1009;
        }
        /// <summary>
        /// Builds the initial search plan. The sort keys are written into pageParams first, so when
        /// ClickFlag is present and the parameters are copied, the plan already carries PosTime and
        /// GoodsNo.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            IHashObject planObject = new HashObject();
            pageParams["orderType1"] = "PosTime";
            pageParams["orderType2"] = "GoodsNo";
            // With ClickFlag, the plan mirrors the request. Without it, the plan starts from
            // month-to-date defaults: the first day of the current month through Utils.GetEndDate
            // of today, DateType 0, both bill flags true, UserCodeMatch 1 and the other match
            // modes 0.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                pageParams.CopyTo(planObject);
            }
            else
            {
                planObject["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                planObject["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
                planObject["DateType"] = 0;
                planObject["SaleBill"] = true;
                planObject["SaleBackBill"] = true;
                planObject["GiftFlag"] = 0;
                planObject["UserCodeMatch"] = 1;
                planObject["FullNameMatch"] = 0;
                planObject["ModelMatch"] = 0;
                planObject["GoodsAbbNameMatch"] = 0;
                planObject["BrandMatch"] = 0;
                planObject["SpecMatch"] = 0;
                planObject["BarCodeMatch"] = 0;
                planObject["Ppt1Match"] = 0;
                planObject["Ppt2Match"] = 0;
                planObject["SummaryMatch"] = 0;
                planObject["DescriptionMatch"] = 0;
                planObject["RemarkMatch"] = 0;
            }
            // These lines run in both branches and override any copied values. BillCodeMatch is
            // forced to 1, and the two sort levels to PosTime then GoodsNo, both ascending.
            planObject["BillCodeMatch"] = 1;
            planObject["orderType1"] = "PosTime";
            planObject["orderType2"] = "GoodsNo";
            planObject["OrderSeq1"] = (int)OrderSeq.Asc;
            planObject["OrderSeq2"] = (int)OrderSeq.Asc;
            return planObject;
        }
    }
}
