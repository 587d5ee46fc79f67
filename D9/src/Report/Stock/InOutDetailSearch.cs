/*
 * Runs the in/out bill detail report on top of ReportParent. InitializeContext sets grid width,
 * captions, feature switches and title from configuration, the login session and page parameters.
 * DataSource builds a GridSpPagerSource with three callbacks: a test for the ClickFlag key, a row
 * loader and a loader for the sum procedure's first row. Both loaders switch on a nonzero DID
 * parameter: with it they query one bill's details, and without it they pass the full filter set.
 * When the operator lacks limit 1131610, the row loader zeroes price columns for some bill types.
 * GetSysPlan seeds default filter values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using StructureMap;

using D9.Model;
using D9.BLL;
using D9.DAL;
using D9.Common;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.Interface.Model;


namespace D9.Report.Stock
{
    [NeedLogin]
    public class InOutDetailSearch : ReportParent
    {
        #region 逻辑部分

        #region 打开时初始化逻辑
        public override void InitializeContext()
        {
            IniForm();
        }

        private void IniForm()
        {
            //针对联动页面而做的控制
            if (pageParams.ContainsKey("ClickFlag"))
            {
                // When the page is opened with ClickFlag, QueryFlag is false and the grid uses the
                // full client width. Otherwise the grid is 265 narrower.
                Context["QueryFlag"] = false;
                Context["GridWidth"] = Context.GetClientWidth(1000);
            }
            else
            {
                Context["QueryFlag"] = true;
                Context["GridWidth"] = Context.GetClientWidth(1000) - 265;
            }
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.PropertyOneName, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.PropertyTwoName, "属性二");
            // PropertyM and UseSerial are true only when their config values are exactly 1. Any
            // other value, including the default 0, gives false.
            Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0) == 1 ? true : false;
            Context["UseSerial"] = (ConfigData.GeteValue<int>(ConfigKey.SerialNoMgt, 0) == 1) ? true : false;

            Context["UserID"] = D9.BLL.SessionManager.GetLoginUser().UserId;

            Context["Title"] = "出入库单据明细";
            //跳转的控制
            if (pageParams.ContainsKey("DID") && pageParams.GetValue<int>("DID", 0) != 0)
            {
                // The caller's Title replaces the default only when DID is nonzero. If Title is
                // missing, the same default text is used.
                Context["Title"] = pageParams.GetValue<string>("Title", "出入库单据明细");
            }

        }
        #endregion

        protected override int GetMenuId()
        {
            return 2014;
        }

        //读取的单据类型
        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 30021 };
        }
        #endregion

        #region 数据表
        /// <summary>
        /// 数据表
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            // The second callback returns the page of rows and the third returns a HashObject of
            // summary values. Both read the same param object, so a filter added to one usually
            // has to be added to the other.
            return new GridSpPagerSource(pageParams
                   , (param, task) => param.ContainsKey("ClickFlag")
                   , (param, task) =>
                   {
                       var result = ObjectFactory.GetInstance<IResultData>();
                       // The same timeout is set in both loaders. The summary call is a separate
                       // procedure and does not share this task's parameters.
                       task.CommandTimeout = 1500;
                       // Paging defaults are page 1 with 15 rows. Only the row loader sends them;
                       // the summary procedure receives no paging values.
                       task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                       task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                       task.AddParameter("@OperatorID",D9.BLL.SessionManager.GetLoginUser().UserId);
                       // A nonzero DID switches to the single-bill procedure, which gets only
                       // paging, operator, DID and ShowSerial. All text filters below are skipped.
                       if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                       {
                           task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                           task.AddParameter("@ShowSerial", param.GetValue<int>("ShowSerial", 0));
                           result.Data = task.ExecuteProcedure("UP_PD_QueryAllotDetails");
                       }
                       else
                       {
                           // The default start date is the first day of the current month. For
                           // example, on the 17th, AddDays(-17 + 1) steps back 16 days to the 1st.
                           // Both dates are sent as strings made by DateTime.ToString.
                           task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                           task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                           task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                           task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                           task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                           task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                           task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
                           task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                           task.AddParameter("@InWhsID", param.GetValue<string>("InWhsID", ""));
                           task.AddParameter("@OutWhsID", param.GetValue<string>("OutWhsID", ""));
                           task.AddParameter("@FinanceID", param.GetValue<string>("FinanceID", ""));
                           task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                           // Each text filter is followed by its Match flag. Missing flags default
                           // to 1 for BillCode, FullName, UserCode, LogistBillNo, Summary and
                           // Description, and to 0 for the others.
                           task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                           task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                           task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 1));
                           task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                           task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 1));
                           task.AddParameter("@Model", param.GetValue<string>("Model", String.Empty));
                           task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                           task.AddParameter("@AbbName", param.GetValue<string>("AbbName", String.Empty));
                           task.AddParameter("@AbbNameMatch", param.GetValue<int>("AbbNameMatch", 0));
                           task.AddParameter("@Brand", param.GetValue<string>("Brand", String.Empty));
                           task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                           task.AddParameter("@Spec", param.GetValue<string>("Spec", String.Empty));
                           task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                           task.AddParameter("@BarCode", param.GetValue<string>("BarCode", String.Empty));
                           task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                           task.AddParameter("@LogistBillNo", param.GetValue<string>("LogistBillNo", ""));
                           task.AddParameter("@LogistBillNoMatch", param.GetValue<int>("LogistBillNoMatch", 1));
                           task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                           task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 1));
                           task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                           task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 1));
                           task.AddParameter("@Remark", param.GetValue<string>("Remark", ""));
                           task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                           // Sort keys are read with a lowercase "orderType" name, matching the
                           // keys GetSysPlan writes. Missing keys sort by PosTime, then GoodsNo.
                           task.AddParameter("@OrderType1", param.GetValue<string>("orderType1", "PosTime"));
                           task.AddParameter("@OrderSeq1", param.GetValue<int>("OrderSeq1", 1));
                           task.AddParameter("@OrderType2", param.GetValue<string>("orderType2", "GoodsNo"));
                           task.AddParameter("@OrderSeq2", param.GetValue<int>("OrderSeq2", 1));
                           task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                           task.AddParameter("@ClassID1", param.GetValue<int>("ClassID1", 0));
                           task.AddParameter("@ClassType1", param.GetValue<int>("ClassType1", 0));
                           task.AddParameter("@ClaseFlag1", param.GetValue<int>("ClaseFlag1", 0));
                           task.AddParameter("@ClassID2", param.GetValue<int>("ClassID2", 0));
                           task.AddParameter("@ClassType2", param.GetValue<int>("ClassType2", 0));
                           task.AddParameter("@ClaseFlag2", param.GetValue<int>("ClaseFlag2", 0));
                           task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                           task.AddParameter("@BillFlag",param.GetValue<int>("BillFlag", 0));
                           task.AddParameter("@ShowSerial",param.GetValue<int>("ShowSerial", 0));
                           // With ShowSerial = 1, consecutive rows for the same item keep their
                           // shared columns only on the first row of the run. Later rows are
                           // blanked so that mostly their serial data shows.
                           if (param.GetValue<int>("ShowSerial", 0) == 1)
                           {
                               DataTable dtDataTable=new DataTable();
                               dtDataTable =task.ExecuteProcedure("UP_PD_QueryInOutDetails");
                               // Conditions are read from the untouched dtDataTable while blanking
                               // is done on the copy dt. This keeps a run of three or more rows
                               // chained. For example, rows 0, 1 and 2 for the same bill and
                               // goods, each with a serial: row 1 is still compared to row 2 by
                               // its original values, so rows 1 and 2 are blanked and row 0 stays
                               // complete.
                               DataTable dt=dtDataTable.Copy();
                               for (int i = 0; i < dtDataTable.Rows.Count; i++)
                               {
                                   // Two rows count as the same item when DID, GoodsNo, BillCode
                                   // and BillTypeID all match and the earlier row's SeriesNum is
                                   // not empty. The i + 1 guard stops at the last row. Only
                                   // adjacent rows are compared, so the procedure's row order
                                   // decides the grouping.
                                   if (i+1<dtDataTable.Rows.Count && dtDataTable.Rows[i]["DID"].ToString().Equals(dtDataTable.Rows[i+1]["DID"].ToString()) 
                                       && dtDataTable.Rows[i]["GoodsNo"].ToString().Equals(dtDataTable.Rows[i + 1]["GoodsNo"].ToString())
                                       && dtDataTable.Rows[i]["BillCode"].ToString().Equals(dtDataTable.Rows[i + 1]["BillCode"].ToString())
                                       && dtDataTable.Rows[i]["BillTypeID"].ToString().Equals(dtDataTable.Rows[i + 1]["BillTypeID"].ToString())
                                       && dtDataTable.Rows[i]["SeriesNum"].ToString() != "")
                                   {
                                       // Date, quantity and money columns get DBNull.Value, and
                                       // text columns get null.
                                       dt.Rows[i + 1]["BillDate"] = DBNull.Value;
                                       dt.Rows[i + 1]["BillName"] = null;
                               dt.Rows[i + 1]["BillCode"] = null;
                               dt.Rows[i + 1]["BTypeCode"] = null;
                               dt.Rows[i + 1]["BTypeName"] = null;
                               dt.Rows[i + 1]["DeptCode"] = null;
                               dt.Rows[i + 1]["DeptName"] = null;
                               dt.Rows[i + 1]["ElyCode"] = null;
                               dt.Rows[i + 1]["ElyName"] = null;
                               dt.Rows[i + 1]["WhsNO"] = null;
                               dt.Rows[i + 1]["WhsName"] = null;
                               dt.Rows[i + 1]["GoodsNo"] = null;
                               dt.Rows[i + 1]["GoodsName"] = null;
                               dt.Rows[i + 1]["Model"] = null;
                               dt.Rows[i + 1]["GoodsAbbName"] = null;
                               dt.Rows[i + 1]["Brand"] = null;
                               dt.Rows[i + 1]["Spec"] = null;
                               dt.Rows[i + 1]["BarCode"] = null;
                               dt.Rows[i + 1]["Ppt1Name"] = null;
                               dt.Rows[i + 1]["Ppt2Name"] = null;
                               dt.Rows[i + 1]["InQty"] = DBNull.Value;
                               dt.Rows[i + 1]["OutQty"] = DBNull.Value;
                               dt.Rows[i + 1]["BSUnit"] = null;
                               dt.Rows[i + 1]["Qty"] = DBNull.Value;
                               dt.Rows[i + 1]["Unit"] = null;
                               dt.Rows[i + 1]["Price"] = DBNull.Value;
                               dt.Rows[i + 1]["Total"] = DBNull.Value;
                               dt.Rows[i + 1]["Discount"] = DBNull.Value;
                               dt.Rows[i + 1]["DiscPrice"] = DBNull.Value;
                               dt.Rows[i + 1]["DiscTotal"] = DBNull.Value;
                               dt.Rows[i + 1]["CostPrice"] = DBNull.Value;
                               dt.Rows[i + 1]["GoodsCostTotal"] = DBNull.Value;
                               dt.Rows[i + 1]["LogistBillNo"] = null;
                               dt.Rows[i + 1]["CreatorName"] = null;
                               dt.Rows[i + 1]["CreateTime"] = DBNull.Value;
                               dt.Rows[i + 1]["PostName"] = null;
                               dt.Rows[i + 1]["PosTime"] = DBNull.Value;
                                   }
                               }
                               result.Data = dt;
                           }
                           else
                           {
                               result.Data = task.ExecuteProcedure("UP_PD_QueryInOutDetails");
                           }

                       }

                       // This masking runs after both branches, on the single-bill table and on
                       // the search table, including rows that were blanked above.
                       if (!OperatorLimit.GetLimit(1131610))
                       {
                           //查询是否屏蔽进销价
                           foreach (DataRow dr in ((DataTable)result.Data).Rows)
                           {
                               // The test uses the BillTypeIDS column, not BillTypeID. Matching
                               // rows get 0 in every price, discount and cost column, so blanked
                               // rows of these bill types show 0 instead of empty values.
                               if (dr["BillTypeIDS"].ToString() == "301"
                                   || dr["BillTypeIDS"].ToString() == "302"
                                   || dr["BillTypeIDS"].ToString() == "309")
                               {
                                   dr["CostPrice"] = 0;
                                   dr["GoodsCostTotal"] = 0;
                                   dr["DiscPrice"] = 0;
                                   dr["Price"] = 0;
                                   dr["Discount"] = 0;
                                   dr["Total"] = 0;
                                   dr["DiscTotal"] = 0;
                               }
                           }
                       }
                       return result;
                   }, (param, task) =>
                   {
                       var result = new HashObject();
                       task.CommandTimeout = 1500;
                       task.AddParameter("@OperatorID", D9.BLL.SessionManager.GetLoginUser().UserId);
                       // The summary follows the same DID switch as the row loader, so totals
                       // always match the rows shown.
                       if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                       {
                           task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                           DataTable dt = task.ExecuteProcedure("UP_PD_AllotDetailsSum");
                           // Only null is checked. The table must still have at least one row,
                           // because Rows[0] is read for every column.
                           if (dt != null)
                           {
                               foreach (DataColumn dc in dt.Columns)
                               {
                                   // Each column of the first row is copied under its own name.
                                   // The keys of the returned HashObject are therefore set by the
                                   // procedure's result columns.
                                   result[dc.ColumnName] = dt.Rows[0][dc.ColumnName];
                               }
                           }

                       }
                       else
                       {
                           // These are the row loader's filters with the same defaults. Paging,
                           // sort order and ShowSerial are not sent, so the summary covers the
                           // whole filtered set.
                           task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                           task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                           task.AddParameter("@BillTypeID", param.GetValue<string>("BillTypeID", ""));
                           task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                           task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                           task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                           task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
                           task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                           task.AddParameter("@InWhsID", param.GetValue<string>("InWhsID", ""));
                           task.AddParameter("@OutWhsID", param.GetValue<string>("OutWhsID", ""));
                           task.AddParameter("@FinanceID", param.GetValue<string>("FinanceID", ""));
                           task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                           task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                           task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                           task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 1));
                           task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                           task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 1));
                           task.AddParameter("@Model", param.GetValue<string>("Model", String.Empty));
                           task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                           task.AddParameter("@AbbName", param.GetValue<string>("AbbName", String.Empty));
                           task.AddParameter("@AbbNameMatch", param.GetValue<int>("AbbNameMatch", 0));
                           task.AddParameter("@Brand", param.GetValue<string>("Brand", String.Empty));
                           task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                           task.AddParameter("@Spec", param.GetValue<string>("Spec", String.Empty));
                           task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                           task.AddParameter("@BarCode", param.GetValue<string>("BarCode", String.Empty));
                           task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                           task.AddParameter("@LogistBillNo", param.GetValue<string>("LogistBillNo", ""));
                           task.AddParameter("@LogistBillNoMatch", param.GetValue<int>("LogistBillNoMatch", 1));
                           task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                           task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 1));
                           task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                           task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 1));
                           task.AddParameter("@Remark", param.GetValue<string>("Remark", ""));
                           task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                           task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                           task.AddParameter("@ClassID1", param.GetValue<int>("ClassID1", 0));
                           task.AddParameter("@ClassType1", param.GetValue<int>("ClassType1", 0));
                           task.AddParameter("@ClaseFlag1", param.GetValue<int>("ClaseFlag1", 0));
                           task.AddParameter("@ClassID2", param.GetValue<int>("ClassID2", 0));
                           task.AddParameter("@ClassType2", param.GetValue<int>("ClassType2", 0));
                           task.AddParameter("@ClaseFlag2", param.GetValue<int>("ClaseFlag2", 0));
                           task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                           task.AddParameter("@BillFlag", param.GetValue<int>("BillFlag", 0));
                           DataTable dt = task.ExecuteProcedure("UP_PD_InOutDetailsSum");
                           if (dt != null)
                           {
                               foreach (DataColumn dc in dt.Columns)
                               {
                                   result[dc.ColumnName] = dt.Rows[0][dc.ColumnName];
                               }
                           }
                       }
                       return result;
                   });

        }

        /// <summary>
        /// This override does nothing. All query parameters are added inside the DataSource
        /// callbacks.
        /// </summary>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }
        #endregion

        #region 系统方案
        /// <summary>
        /// Holds the default query values. The date range matches the DataSource fallbacks: first
        /// of the current month through now. Here FullName, Summary and Description Match are 0,
        /// while DataSource falls back to 1 when those keys are absent.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            var result = new HashObject();
            result["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            result["BillEndDate"] = DateTime.Now;
            result["BillTypeID"] = "";
            result["BillCodeMatch"] = 1;
            result["FullNameMatch"] = 0;
            result["UserCodeMatch"] = 1;
            result["LogistBillNoMatch"] = 1;
            result["SummaryMatch"] = 0;
            result["DescriptionMatch"] = 0;
            result["RemarkMatch"] = 0;
            result["DateType"] = 0;
            result["orderType1"] = "PosTime";
            result["orderType2"] = "GoodsNo";
            // The enum is stored as int because DataSource reads OrderSeq1 and OrderSeq2 with
            // GetValue<int>.
            result["OrderSeq1"] = (int)OrderSeq.Asc;
            result["OrderSeq2"] = (int)OrderSeq.Asc;
            result["ModelMatch"] = 0;
            result["AbbNameMatch"] = 0;
            result["BrandMatch"] = 0;
            result["SpecMatch"] = 0;
            result["BarCodeMatch"] = 0;
            return result;
        }
        #endregion        
    }
}
