/*
 * Builds a paged stock lower-bound report. DataSource hands GridSpPagerSource one delegate that
 * runs UP_PD_StockLBWarn for a page of rows and another that runs UP_PD_StockLBWarnSum for a
 * single totals record. Both delegates are fed the same filter keys from the query hash plus the
 * session user. Each page row gets two computed columns: a unit price from Total and StockQty, and
 * the amount still needed to reach LowerBound at that price, both rounded with the session's digit
 * settings. GetDefaultWhs asks the database whether the user passes the UF_BD_IsAllKtypeLimit
 * check, and InitializeContext and GetSysPlan both use its answer to preselect warehouse 99999.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.BLL;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Model;
using Galbenia.Web;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class StockLBWarn : ReportParent
    {

        public override void InitializeContext()
        {
            // Calls GetDefaultWhs, so each page setup makes a database round trip. The flag is
            // true only when the function returned 2 and WhsID and WhsName were filled in.
            Context["IsDefaultAll"] = GetDefaultWhs().Keys.Count>0;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first delegate reads IsContinueFirst, which is false when absent; the second
            // returns the page rows and the third returns the totals hash.
            return new GridSpPagerSource(pageParams, (m, task) => m.GetValue<bool>("IsContinueFirst", false), (m, task) =>
            {
                D9.Interface.Model.IResultData re = StructureMap.ObjectFactory.GetInstance<D9.Interface.Model.IResultData>();
                task.AddParameter("@PageNo", m.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", m.GetValue<int>("PageSize", 15));
                task.AddParameter("@WhsID", m.GetValue<string>("WhsID", string.Empty));
                // GoodsTypeID arrives as a string, and anything int.TryParse rejects is sent as 0,
                // including the empty default; so "12" becomes 12, while "" or "abc" becomes 0.
                int o;
                if (int.TryParse(m.GetValue<string>("GoodsTypeID", string.Empty), out o))
                {
                    task.AddParameter("@GoodsTypeID", o);
                }
                else
                {
                    task.AddParameter("@GoodsTypeID",0);
                }
                // Match modes default to 1 for GoodsNo and 0 for every other field, the same
                // values GetSysPlan writes into the default plan.
                task.AddParameter("@GoodsNoMatch", m.GetValue<int>("GoodsNoMatch", 1));
                task.AddParameter("@GoodsNo", m.GetValue<string>("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", m.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", m.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@Model", m.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", m.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@AbbName", m.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", m.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", m.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", m.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", m.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", m.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", m.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", m.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);

                DataTable data = task.ExecuteProcedure("UP_PD_StockLBWarn");
                Type decimalType = typeof(decimal);
                // Price and LessTotal are added after the procedure returns;
                // DataColumnCollection.Add throws if the result set already has a column with
                // either name.
                data.Columns.Add(new DataColumn("Price", decimalType));
                data.Columns.Add(new DataColumn("LessTotal", decimalType));
                // Digit counts come from the session settings: PriceDit for the unit price and
                // TotalDit for the rounded amount.
                Common.NewD9Settings newD9Settings = Common.D9DitSettingsSession.GetDitSessionValue();
                foreach (DataRow r in data.Rows)
                {
                    // Convert.ToDecimal throws on DBNull, so Total, StockQty and LowerBound must
                    // be non-null in every row.
                    decimal calc_Total = Convert.ToDecimal(r["Total"]);
                    decimal qty = Convert.ToDecimal(r["StockQty"]);
                    // A zero quantity gives a price of 0 instead of dividing by zero; for example,
                    // Total 100 and StockQty 8 with PriceDit 2 give 12.5.
                    decimal calc_Price = qty == 0 ? 0 : Common.Math_D9.roundTo(calc_Total / qty, newD9Settings.PriceDit);
                    decimal lowerbound =Convert.ToDecimal(r["LowerBound"]);
                    // Continuing the example, LowerBound 10 with TotalDit 2 gives 12.5 × 10 = 125,
                    // so LessTotal = 125 − 100 = 25; with zero stock the price is 0 and LessTotal
                    // is simply −Total.
                    decimal lessTotal = Common.Math_D9.roundTo(calc_Price * lowerbound, newD9Settings.TotalDit) - calc_Total;
                    r["Price"] = calc_Price;
                    r["LessTotal"] = lessTotal;
                }

                re.Data = data;

                return re;
            }, (m, task) =>
            {
                IHashObject re = new HashObject();
                task.AddParameter("@WhsID", m.GetValue<string>("WhsID", string.Empty));
                int o;
                if (int.TryParse(m.GetValue<string>("GoodsTypeID", string.Empty), out o))
                {
                    task.AddParameter("@GoodsTypeID", o);
                }
                else
                {
                    task.AddParameter("@GoodsTypeID", 0);
                }
                task.AddParameter("@GoodsNoMatch", m.GetValue<int>("GoodsNoMatch", 1));
                task.AddParameter("@GoodsNo", m.GetValue<string>("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", m.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", m.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@Model", m.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", m.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@AbbName", m.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", m.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", m.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", m.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", m.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", m.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", m.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", m.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable table = task.ExecuteProcedure("UP_PD_StockLBWarnSum");

                // A null or empty result leaves the hash empty; otherwise every column of the
                // first row is copied under its own name, and any later rows are ignored.
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataColumn col in table.Columns)
                    {
                        re[col.ColumnName] = table.Rows[0][col.ColumnName];
                    }
                }

                return re;
            });

        }

        public override void InitializeQuery(Task task)
        {

        }

        protected override int GetMenuId()
        {
            return 2019;
        }

        private IHashObject GetDefaultWhs()
        {
            IHashObject re = new HashObject();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // ExecuteReturnValueProcedure yields the function's return code; only 2 adds
                // entries, and any other value returns an empty hash.
                if (task.ExecuteReturnValueProcedure("UF_BD_IsAllKtypeLimit") == 2)
                {
                    re["WhsID"] = 99999;
                    re["WhsName"] = "全部仓库";
                }
            }
            return re;
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject re = new HashObject();

            re["GoodsNoMatch"] = 1;

            GetDefaultWhs().CopyTo(re);

            re["GoodsNameMatch"] = 0;
            re["ModelMatch"] = 0;
            re["AbbNameMatch"] = 0;
            re["BrandMatch"] = 0;
            re["SpecMatch"] = 0;
            re["BarCodeMatch"] = 0;

            return re;
        }

    }

}
