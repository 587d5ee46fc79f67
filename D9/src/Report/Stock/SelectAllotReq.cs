/*
 * Backs a page for picking lines from the requests that the UP_PD_AllotReqList procedure returns.
 * The grid query lists those requests, and the detail web methods load each request's lines
 * through UP_PD_AllotReqDetailList and add derived quantity and cost columns. GetDetailData is
 * shared by DetailDataSource and GetDetailDataList, which each open one Task on the session
 * connection and pass it in. GetDetailData then runs two more queries per line on that same task.
 * InitializeContext fills Context with the incoming warehouse values, the report filter and the
 * settings from GetConfig. GetWhsPt and GetCostPrice are separate lookups for a warehouse's
 * position and for stock cost prices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.BLL;
using D9.BLL.Report;
using D9.BLL.SysSet;
using D9.Model;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class SelectAllotReq : ReportParent
    {
        /// <summary>
        /// Template for the quantity already taken from a request line: {0} is the detail table and
        /// {1} the header table, joined on BillNo, and only headers with Red = 0 are summed.
        /// GetDetailData formats it once for the live tables and once for their _His tables. SUM
        /// yields NULL when nothing matches, and GetDetailData treats that as zero.
        /// </summary>
        private string selectQtySql = "SELECT SUM(d.BSQty) FROM {0} d INNER JOIN {1}  b ON d.BillNo = b.BillNo WHERE d.ReqDID = @ReqDID AND b.Red = 0";

        /// <summary>
        /// 初始化页面控件参数
        /// </summary>
        public override void InitializeContext()
        {
            // OutWhsID is read as a string before the report filter values are copied into
            // pageParams, and it is parsed further down; a missing or non-numeric value ends up as
            // 0 in Context.
            string tmpOutWhsID = pageParams.GetValue<string>("OutWhsID", string.Empty);
            // The in-warehouse field is enabled only when the page was opened without an InWhsID
            // or with InWhsID 0.
            Context["InWhsEnabled"] =  pageParams.GetValue<int>("InWhsID", 0) == 0;
            utils.ReportFilterDataBind().CopyTo(pageParams);
            Context["Info"] = pageParams;
            int outWhsID;
            Context["OutWhsID"] = int.TryParse(tmpOutWhsID, out outWhsID) ? outWhsID : 0;
            Context["OutWhsName"] = pageParams.GetValue<string>("OutWhsName", string.Empty);

            // Adds the property captions, PropertyM and the row limit to the same Context.
            GetConfig();
        }

        /// <summary>
        /// 列表数据源
        /// </summary>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The delegate runs for each grid query with the paging and filter values. Numeric
            // filters default to 0 and text filters to an empty string, so an absent filter
            // reaches the procedure as that default.
            return new GridSpPagerSource(pageParams, (queryParam, task) =>

            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillCode", queryParam.GetValue<string>("BillCode", String.Empty));
                task.AddParameter("@InWhsID", queryParam.GetValue<int>("InWhsID", 0));
                task.AddParameter("@OutWhsID", queryParam.GetValue<string>("OutWhsID", string.Empty));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", string.Empty));
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", string.Empty));
                task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo", string.Empty));
                task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", string.Empty));
                task.AddParameter("@Description", queryParam.GetValue<string>("Description", string.Empty));
                task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate"));
                // The end date goes through Utils.GetEndDate, as the delivery end date does below,
                // so the upper bound passed on is derived from the chosen day.
                task.AddParameter("@BillEndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("BillEndDate")));
                DateTime dlvStartDate;
                // Delivery dates are optional: a parameter is added only when the value parses as
                // a date, otherwise the procedure gets no @DlvStartDate or @DlvEndDate.
                if (DateTime.TryParse(queryParam["DlvStartDate"].ToString(), out dlvStartDate))
                {
                    task.AddParameter("@DlvStartDate", dlvStartDate);
                }
                DateTime dlvEndDate;
                if (DateTime.TryParse(queryParam["DlvEndDate"].ToString(),out dlvEndDate))
                {
                    task.AddParameter("@DlvEndDate", Utils.GetEndDate(dlvEndDate));
                }
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable dt = task.ExecuteProcedure("UP_PD_AllotReqList");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A Boolean Ckb column, false on every row, is added for the grid's check
                    // boxes; an empty or null result is returned without it.
                    dt.Columns.Add(new DataColumn("Ckb", Type.GetType("System.Boolean")));
                    foreach (DataRow row in dt.Rows)
                    {
                        row["Ckb"] = false;
                    }
                }
                resultData.Data = dt;

                return resultData;
            });
        }

        /// <summary>
        /// 查询出指定调拨申请的详细信息
        /// </summary>
        /// <param name="param">参数字典对象</param>
        /// <returns>查询出的指定调拨申请的详细信息</returns>
        [WebMethod()]
        public IResultData DetailDataSource(IHashObject param)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // GetDetailData adds its parameters to this task and runs all of its queries on
                // it, and the task is disposed when the using block ends.
                result.Data = GetDetailData(task, param);
            }
            return result;
        }

        /// <summary>
        /// 查询出指定调拨申请列表的详细信息
        /// </summary>
        /// <param name="listParam">参数字典对象列表</param>
        /// <returns>查询出的指定调拨申请列表的详细信息</returns>
        [WebMethod()]
        public IHashObjectList GetDetailDataList(IList listParam)
        {
            IHashObjectList dataList = new HashObjectList();
            // One task serves every request in listParam, so GetDetailData runs the queries of
            // each request one after another on the same connection.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                foreach (IHashObject param in listParam)
                {
                    DataTable detailTable = GetDetailData(task, param);
                    foreach (DataRow row in detailTable.Rows)
                    {
                        IHashObject data = new HashObject();
                        foreach (DataColumn col in detailTable.Columns)
                        {
                            // Copies every column under the same name, including the columns
                            // GetDetailData derives.
                            data[col.ColumnName] = row[col.ColumnName];
                        }
                        data["Ckb"] = false;
                        // Header values such as ElyID, the warehouses, Summary and BillCode come
                        // from the request's own entry in listParam, so each line carries the
                        // fields of the request it belongs to.
                        data["ElyID"] = param["ElyID"];
                        data["ElyName"] = param["ElyName"];
                        data["DeptID"] = param["DeptID"];
                        data["DeptName"] = param["DeptName"];
                        data["InWhsID"] = param["InWhsID"];
                        data["InWhsName"] = param["InWhsName"];
                        data["OutWhsID"] = param["OutWhsID"];
                        data["OutWhsName"] = param["OutWhsName"];
                        data["Summary"] = param["Summary"];
                        data["BillCode"] = param["BillCode"];
                        // Each line starts with VerifyQty 0, the fixed VerifyStatus mark and Ckb
                        // false.
                        data["VerifyQty"] = 0;
                        data["VerifyStatus"] = "×";
                        dataList.Add(data);
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Loads one request's lines by BillNo (0 when absent), filtered by GoodsNo and GoodsName,
        /// and adds derived columns. Quantities arrive in base units and are divided by Convfactor.
        /// For example, BSQty 120, ComQty 30, 50 already taken and Convfactor 12 give ComQty 2.5,
        /// BSNotComQty 90, NotComQty 7.5, UnSelectQty 70/12 and SelectQty 50/12, each rounded to
        /// QtyDit.
        /// </summary>
        private DataTable GetDetailData(Task task, IHashObject param)
        {
            task.AddParameter("@BillNo", param.GetValue<int>("BillNo", 0));
            task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", string.Empty));
            task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", string.Empty));
            DataTable dt = task.ExecuteProcedure("UP_PD_AllotReqDetailList");
            // The extra columns and the per-line queries apply only when rows exist; an empty
            // table is returned without them.
            if (dt != null && dt.Rows.Count > 0)
            {
                Type decimalType = typeof(decimal);
                dt.Columns.Add(new DataColumn("NotComQty", decimalType));
                dt.Columns.Add(new DataColumn("BSNotComQty", decimalType));
                dt.Columns.Add(new DataColumn("UnSelectQty", decimalType));
                dt.Columns.Add(new DataColumn("Ckb", Type.GetType("System.Boolean")));
                dt.Columns.Add(new DataColumn("SelectQty", decimalType));
                dt.Columns.Add(new DataColumn("CostPrice", decimalType));
                dt.Columns.Add(new DataColumn("GoodsCostTotal", decimalType));
                
                string outSubMainSql = "PD_AllotBill";
                string outSubSql = "PD_AllotDetail";
                string filter = "_His";
                // Both queries use the same template, the second one on the _His tables, so the
                // taken quantity counts bills in both sets of tables.
                string qry = string.Format(selectQtySql, outSubSql, outSubMainSql);
                string qryHis = string.Format(selectQtySql, outSubSql+filter, outSubMainSql+filter);
                
                // The rounding digits for quantities, prices and totals come from the session
                // settings.
                NewD9Settings setting = D9DitSettingsSession.GetDitSessionValue();
                foreach (DataRow row in dt.Rows)
                {
                    decimal selectQty = 0;
                    task.AddParameter("@ReqDID", row["ReqDID"]);
                    // Each line costs two queries, both keyed on its ReqDID. A null row or a NULL
                    // sum adds nothing, so a line that was never taken keeps selectQty 0.
                    var sel = task.ExecuteFirstRowSQL(qry);
                    task.AddParameter("@ReqDID", row["ReqDID"]);
                    var selHis = task.ExecuteFirstRowSQL(qryHis);
                    if (sel != null && sel[0] != DBNull.Value)
                    {
                        selectQty += Convert.ToDecimal(sel[0]);
                    }
                    if (selHis != null && selHis[0] != DBNull.Value)
                    {
                        selectQty += Convert.ToDecimal(selHis[0]);
                    }
                    row["SelectQty"] = selectQty;
                    
                    // A Convfactor of 0 is replaced by 1, so the divisions below leave base
                    // quantities unchanged instead of dividing by zero.
                    var convFactor = Convert.ToDecimal(row["Convfactor"]);
                    if (convFactor == 0)
                    {
                        convFactor = 1;
                    }
                    var comQty = Convert.ToDecimal(row["ComQty"]);
                    var bsQty = Convert.ToDecimal(row["BSQty"]);
                    // Both differences are computed in base units before any rounding. BSNotComQty
                    // keeps that base value, floored at 0, while the other quantity columns are
                    // converted and rounded.
                    var bsNotComQty = bsQty - comQty;
                    var unSelectQty = bsQty - selectQty;
                    
                    row["ComQty"] = Math_D9.roundTo(comQty / convFactor, setting.QtyDit);
                    row["BSNotComQty"] = bsNotComQty > 0 ? bsNotComQty : 0;
                    row["NotComQty"] = bsNotComQty > 0 ? Math_D9.roundTo(bsNotComQty / convFactor, setting.QtyDit) : 0;
                    // Negative remainders, such as more taken than requested, are shown as 0.
                    row["UnSelectQty"] = unSelectQty > 0 ? Math_D9.roundTo(unSelectQty / convFactor, setting.QtyDit) : 0;
                    row["SelectQty"] = selectQty > 0 ? Math_D9.roundTo(selectQty / convFactor, setting.QtyDit) : 0;
                    row["Ckb"] = false;
                    // A NULL GoodsCostPrice is stored as 0 so the cost columns below can be
                    // computed.
                    if (row["GoodsCostPrice"] == DBNull.Value)
                        row["GoodsCostPrice"] = 0;
                    var costPrce = Convert.ToDecimal(row["GoodsCostPrice"]);
                    // CostPrice is the base price times Convfactor, while GoodsCostTotal
                    // multiplies the base price by the unrounded base remainder. With price 2,
                    // factor 12 and remainder 90, this gives CostPrice 24 and a total of 180.
                    row["CostPrice"] = Math_D9.roundTo(costPrce * convFactor, setting.PriceDit);
                    row["GoodsCostTotal"] = Math_D9.roundTo(costPrce * bsNotComQty, setting.TotalDit);
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取所需配置
        /// </summary>
        private void GetConfig()
        {
            // The caption defaults apply when the configuration holds no value.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // The page receives a fixed row limit of 500.
            Context["MaxRowCount"] = 500;
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            return 0;
        }

        /// <summary>
        /// Returns the first row only, or none, from the warehouse's positions with WhsPtType 1,
        /// read with whsPtSql.
        /// </summary>
        [WebMethod()]
        public IResultData GetWhsPt(int WhsID)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@WhsID", WhsID);
                result.Data = task.ExecuteFirstRowSQL(whsPtSql);
            }
            return result;
        }

        /// <summary>
        /// Sets GoodsCostPrice on each item in place from PD_GoodsStock, using the item's OutWhsID
        /// and GoodsID, and returns the same list. A missing stock row or a NULL price gives 0.
        /// </summary>
        [WebMethod()]
        public IResultData GetCostPrice(IList Items)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                foreach (IHashObject data in Items)
                {
                    task.AddParameter("@WhsID", data["OutWhsID"]);
                    task.AddParameter("@GoodsID", data["GoodsID"]);
                    var row = task.ExecuteFirstRowSQL(costPriceSql);
                    if (row == null || row[0] == DBNull.Value)
                    {
                        data["GoodsCostPrice"] = 0;
                    }
                    else
                    {
                        data["GoodsCostPrice"] = row["Price"];
                    }
                }
            }
            result.Data = Items;
            return result;
        }


        /// <summary>
        /// Returns an empty hash, unlike StockCheck, which returns the filter data with Stt 2.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }

        /// <summary>
        /// SQL used by GetWhsPt and GetCostPrice; both take their values as parameters.
        /// </summary>
        private string whsPtSql = "SELECT WhsPtID, WhsPtName FROM dbo.BD_Whs_Position WHERE WhsID = @WhsID AND WhsPtType = 1";
        private string costPriceSql = "SELECT Price FROM PD_GoodsStock WHERE WhsID = @WhsID AND GoodsID = @GoodsID";
    }
}
