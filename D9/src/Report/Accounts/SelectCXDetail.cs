/*
 * Page for picking purchase or sale bill detail lines that are not yet fully invoiced.
 * InitializeContext picks the pair of bill types offered in the filter, purchase and purchase
 * return by default, sale and sale return when opened with BillType 508, and loads captions and a
 * row cap from config. DataSource lists matching bills through UP_PD_QueryCXList, each with an
 * unchecked Ckb column. DetailDataSource and GetDetailDataList both go through QueryDetail, which
 * loads a bill's detail lines and sums what has already been invoiced from the invoice detail
 * table and its "_His" history table. It keeps only lines whose tax total is not yet covered,
 * adding invoiced and not-invoiced quantity and total columns.
 */
using System;
using System.Collections;
using System.Data;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using StructureMap;

namespace D9.Report.Accounts
{
    /// <summary>
    ///销售/采购/销售退货/采购退货_选择单据明细
    /// </summary>
    [NeedLogin]
    public class SelectCXDetail : ReportParent
    {
        /// <summary>
        /// 初始化Context
        /// </summary>
        public override void InitializeContext()
        {
            // Default filter pair: 101 and 102, labelled with the BuyBill and BuyBackBill
            // captions.
            int tempBeginBillType = 101;
            int tempEndBillType = 102;
            string beginBillTypeDesc = EnumDescription.GetFieldCaption(BillType.BuyBill);
            string endBillTypeDesc = EnumDescription.GetFieldCaption(BillType.BuyBackBill);
            // BillType 508 switches the pair to 201 and 202 with the SaleBill and SaleBackBill
            // captions.
            if (System.Convert.ToInt32(pageParams["BillType"]) == 508)//为开票提醒=》明细页面进入页面
            {
                tempBeginBillType = 201;
                tempEndBillType = 202;
                beginBillTypeDesc = EnumDescription.GetFieldCaption(BillType.SaleBill);
                endBillTypeDesc = EnumDescription.GetFieldCaption(BillType.SaleBackBill);
            }
            // Filter defaults are copied into pageParams before it is published as
            // Context["Info"], so the page sees both the incoming values and the defaults.
            utils.ReportFilterDataBind().CopyTo(pageParams);
            Context["Info"] = pageParams;
            // Builds a "value=caption" list, e.g. "9999=全部,101=<BuyBill caption>,102=<BuyBackBill
            // caption>" in the default case.
            Context["BillTypeList"] = "9999=全部," + tempBeginBillType + "=" + beginBillTypeDesc + "," + tempEndBillType + "=" + endBillTypeDesc;
            GetConfig();//获取配置文件
        }

        /// <summary>
        /// 数据源
        /// </summary>
        /// <param name="conString">数据库连接字符串</param>
        /// <returns>返回数据源</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // A single delegate supplies the list; unlike SaleInvoiceM no sort-binding or summary
            // delegate is passed.
            return new GridSpPagerSource(pageParams,
                (queryParam, task) =>
                {
                    IResultData returnData = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillCode", queryParam.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@BTypeID", queryParam.GetValue<int>("BTypeID", 0));
                    task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", string.Empty));
                    task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", string.Empty));
                    task.AddParameter("@GoodsNo", queryParam.GetValue<string>("GoodsNo", string.Empty));
                    task.AddParameter("@GoodsName", queryParam.GetValue<string>("GoodsName", string.Empty));
                    task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", string.Empty));
                    task.AddParameter("@Description", queryParam.GetValue<string>("Description", string.Empty));
                    // Only the end date is passed through Utils.GetEndDate; the start date goes to
                    // the procedure as given.
                    task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate"));
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("BillEndDate")));
                    task.AddParameter("@PriceStart", queryParam.GetValue<decimal?>("PriceStart"));
                    task.AddParameter("@PriceEnd", queryParam.GetValue<decimal?>("PriceEnd"));
                    task.AddParameter("@TotalStart", queryParam.GetValue<decimal?>("TotalStart"));
                    task.AddParameter("@TotalEnd", queryParam.GetValue<decimal?>("TotalEnd"));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    // DDLBillType is the type picked in the BillTypeList filter, while BillType is
                    // the value the page was opened with.
                    task.AddParameter("@DDLBillType", queryParam.GetValue<int>("DDLBillType", 0));
                    task.AddParameter("@BillType", queryParam.GetValue<int>("BillType", 0));
                    // The order clause is trimmed so a blank value reaches the procedure as an
                    // empty string.
                    task.AddParameter("@OrderClause", queryParam.GetValue<string>("OrderClause", string.Empty).Trim());
                    task.AddParameter("@IsHistory", queryParam.GetValue<int>("IsHistory", 0));
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryCXList");
                    // The Ckb column is added only when rows exist; a null or empty result is
                    // returned unchanged.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Every row gets Ckb false so all bills start unselected in the grid.
                        dt.Columns.Add(new DataColumn("Ckb", System.Type.GetType("System.Boolean")));//增加默认未选中
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["Ckb"] = false;
                        }
                    }
                    returnData.Data = dt;
                    return returnData;
                });
        }

      

        [WebMethod]
        public IResultData DetailDataSource(IHashObject param)
        {
            // Uses its own connection for a single bill's details, disposed once QueryDetail
            // returns.
            IResultData returnData = ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                returnData.Data = QueryDetail(task, param);
            }
            return returnData;
        }

        /// <summary>
        /// 批量索取按需明细
        /// </summary>
        /// <param name="listParam"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetDetailDataList(IList listParam)
        {
            // Flattens the detail lines of several bills into one list, sharing one connection for
            // all QueryDetail calls.
            IHashObjectList hashObjectList = new HashObjectList();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Each element must be an IHashObject; the foreach cast throws
                // InvalidCastException otherwise.
                foreach (IHashObject param in listParam)
                {
                    // A bill with no lines left to invoice returns a table without rows and adds
                    // nothing to the list.
                    DataTable dt = QueryDetail(task, param);
                    //依转为IHashObjectList
                    foreach (DataRow row in dt.Rows)
                    {
                        IHashObject temphashObject = new HashObject();
                        foreach (DataColumn col in dt.Columns)
                        {
                            // Copies every column, including the invoiced and not-invoiced columns
                            // QueryDetail added.
                            temphashObject[col.ColumnName] = row[col.ColumnName];
                        }
                        temphashObject["Ckb"] = false;
                        // Header fields are not in the detail result, so they are copied from the
                        // request entry of the same bill.
                        temphashObject["BillCode"] = param["BillCode"];
                        temphashObject["BTypeID"] = param["BTypeID"];
                        temphashObject["BTypeName"] = param["BTypeName"];
                        temphashObject["ElyID"] = param["ElyID"];
                        temphashObject["ElyName"] = param["ElyName"];
                        temphashObject["DeptID"] = param["DeptID"];
                        temphashObject["DeptName"] = param["DeptName"];
                        temphashObject["WhsID"] = param["WhsID"];
                        temphashObject["WhsName"] = param["WhsName"];
                        temphashObject["Summary"] = param["Summary"];
                        temphashObject["YInvoiceQty"] = temphashObject["InvoiceQty"];
                        temphashObject["NInvoiceQty"] = temphashObject["NotInvoiceQty"];
                        temphashObject["YInvoiceTotal"] = temphashObject["InvoiceTotal"];
                        temphashObject["NInvoiceTotal"] = temphashObject["NotInvoiceTotal"];
                        temphashObject["Total"] = temphashObject["TaxTotal"];
                        hashObjectList.Add(temphashObject);
                    }
                }
            }
            return hashObjectList;
        }

        /// <summary>
        /// 设置获取勾选配置文件
        /// </summary>
        private void GetConfig()
        {
            // Property captions fall back to fixed defaults when the config has no value;
            // PropertyM has no default.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // Published to the page as the maximum row count.
            Context["MaxRowCount"] = 500;
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="task">任务</param>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// 获取菜单编号
        /// </summary>
        /// <returns>菜单编号</returns>
        protected override int GetMenuId()
        {
            // Returns menu ID 0.
            return 0;
        }

        /// <summary>
        /// 初始化查询参数
        /// </summary>
        /// <returns>返回初始化参数</returns>
        public override IHashObject GetSysPlan()
        {
            // Returns an empty plan, so no default query values are preset.
            return new HashObject();
        }

        /// <summary>
        /// Sums invoiced quantity and total for one source line over non-draft invoices. {0} is the
        /// invoice detail table, {1} the invoice header table, and {2} the "Pch" or "Sell" prefix,
        /// e.g. "Sell" gives p.SellBillNo and p.SellDID.
        /// </summary>
        private string selectInvoiceSql = @"SELECT SUM(p.InvoiceQty), SUM(p.InvoiceTotal) FROM {0} p INNER JOIN {1} pBill ON p.BillNo = pBill.BillNo WHERE p.{2}BillNo = @BillNo AND p.{2}DID = @DID AND BillType = @BillType AND pBill.IsDraft = 0 ";

        /// <summary>
        /// 查询明细
        /// </summary>
        /// <param name="task"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private DataTable QueryDetail(Task task, IHashObject param)
        {
            // The caller's bill type picks the purchase or sale side and is also the BillType
            // filter of the invoice sums.
            int billType = param.GetValue<int>("BillType", 0);
            task.AddParameter("@BillNo", param.GetValue<int>("BillNo", 0));
            task.AddParameter("@BillType", billType);
            task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", string.Empty));
            task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", string.Empty));
            task.AddParameter("@PriceStart", param.GetValue<decimal?>("PriceStart"));
            task.AddParameter("@PriceEnd", param.GetValue<decimal?>("PriceEnd"));
            task.AddParameter("@TotalStart", param.GetValue<decimal?>("TotalStart"));
            task.AddParameter("@TotalEnd", param.GetValue<decimal?>("TotalEnd"));
            // Returns the detail lines of the bill filtered by goods and price or total ranges;
            // the invoiced amounts are computed below.
            DataTable dt = task.ExecuteProcedure("UP_PD_QueryCXDetailList");
            // Starts as an empty table with no columns, which is what is returned when the
            // procedure yields no rows.
            var query = new DataTable();
            if (dt != null && dt.Rows.Count > 0)
            {
                string billTable = string.Empty;
                string billDetail = string.Empty;
                string bakTableAddition = "_His";
                // BuyBill and BuyBackBill count as the purchase side; every other bill type is
                // treated as the sale side.
                bool isBeginBill = (billType == (int)BillType.BuyBill) || (billType == (int)BillType.BuyBackBill);
                int modifiedBillType = isBeginBill ? (int)BillType.PchInvoiceBill : (int)BillType.SellInvoiceBill;
                // @BillType is rebound to the invoice bill type only for the table-name lookup,
                // and set back to the caller's bill type for each line below.
                task.AddParameter("@BillType", modifiedBillType);
                DataRow row = task.ExecuteFirstRowSQL("SELECT BillTable, BillDetail FROM PD_BillType WHERE BillTypeID = @Billtype");
                // If PD_BillType has no row, both table names stay empty.
                if (row != null)
                {
                    billTable = row[0].ToString();
                    billDetail = row[1].ToString();
                }
                string str = isBeginBill ? "Pch" : "Sell";
                string sql = string.Format(selectInvoiceSql, billDetail, billTable, str);
                // The history query reads the "_His" copy of the detail table but joins the same
                // header table.
                string bakSql = string.Format(selectInvoiceSql, (billDetail + bakTableAddition), billTable, str);

                Type decimalType = typeof(decimal);
                dt.Columns.Add(new DataColumn("InvoiceQty", decimalType));
                dt.Columns.Add(new DataColumn("NotInvoiceQty", decimalType));
                dt.Columns.Add(new DataColumn("InvoiceTotal", decimalType));
                dt.Columns.Add(new DataColumn("NotInvoiceTotal", decimalType));
                dt.Columns.Add(new DataColumn("Ckb", System.Type.GetType("System.Boolean")));//增加默认未选中
                // Cloned after the new columns are added, so the result has the full schema; rows
                // are copied through ItemArray because a DataRow cannot be added to a second
                // table.
                query = dt.Clone();
                foreach (DataRow dr in dt.Rows)
                {
                    decimal tmpInvoiceQty = 0;
                    decimal tmpInvoiceTotal = 0;
                    // The source line is identified by the Pch- or Sell-prefixed BillNo and DID
                    // columns, matching the {2} prefix in the SQL.
                    object BillNo = isBeginBill ? dr["PchBillNo"] : dr["SellBillNo"];
                    object DID = isBeginBill ? dr["PchDID"] : dr["SellDID"];
                    task.AddParameter("@BillNo", BillNo);
                    task.AddParameter("@DID", DID);
                    task.AddParameter("@BillType", billType);
                    DataRow invoiceDataRow = task.ExecuteFirstRowSQL(sql);

                    ///统计销售发票_备份表
                    task.AddParameter("@BillNo", BillNo);
                    task.AddParameter("@DID", DID);
                    task.AddParameter("@BillType", billType);
                    DataRow bakInvoiceDataRow = task.ExecuteFirstRowSQL(bakSql);
                    // A SUM over no matching invoices returns DBNull, so such a line adds nothing
                    // and stays at 0.
                    if (invoiceDataRow != null && invoiceDataRow[0] != DBNull.Value)
                    {
                        tmpInvoiceQty += Convert.ToDecimal(invoiceDataRow[0]);
                        tmpInvoiceTotal += Convert.ToDecimal(invoiceDataRow[1]);
                    }
                    if (bakInvoiceDataRow != null && bakInvoiceDataRow[0] != DBNull.Value)
                    {
                        tmpInvoiceQty += Convert.ToDecimal(bakInvoiceDataRow[0]);
                        tmpInvoiceTotal += Convert.ToDecimal(bakInvoiceDataRow[1]);
                    }
                    decimal tmpQty = Convert.ToDecimal(dr["Qty"]);
                    decimal tmpTaxTotal = Convert.ToDecimal(dr["TaxTotal"]);
                    // A line is kept only while its tax total exceeds what has been invoiced. Sale
                    // line: Qty 10, TaxTotal 1000, invoiced 4/400 plus history 2/200 gives 6/600,
                    // so it is kept with 4 and 400 left. At 1000 invoiced the line is dropped.
                    if (Math.Abs(tmpTaxTotal) > Math.Abs(tmpInvoiceTotal))
                    {
                        int tempBillType = Convert.ToInt32(dr["BillType"]);
                        // Return bills get Qty and TaxTotal negated. Example: Qty 5, TaxTotal 500
                        // and invoiced -2/-200 become -5/-500, leaving NotInvoiceQty -3 and
                        // NotInvoiceTotal -300.
                        if (tempBillType == (int)BillType.BuyBackBill || tempBillType == (int)BillType.SaleBackBill)
                        {
                            tmpQty = -tmpQty;
                            tmpTaxTotal = -tmpTaxTotal;
                            dr["Qty"] = tmpQty;
                            dr["TaxTotal"] = tmpTaxTotal;
                        }
                        dr["InvoiceQty"] = tmpInvoiceQty;
                        dr["InvoiceTotal"] = tmpInvoiceTotal;
                        // The remainder is the (possibly negated) quantity and total minus the
                        // sums of the current and history tables.
                        dr["NotInvoiceQty"] = tmpQty - tmpInvoiceQty;
                        dr["NotInvoiceTotal"] = tmpTaxTotal - tmpInvoiceTotal;
                        dr["Ckb"] = false;
                        DataRow newRow = query.NewRow();
                        newRow.ItemArray = dr.ItemArray;
                        query.Rows.Add(newRow);
                    }
                }
            }
            // Holds only kept lines; the procedure's own table is modified but not returned.
            return query;
        }
    }
}
