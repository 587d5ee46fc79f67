/*
 * Goods report page that shows a stock distribution grid with sales summaries. On load, IniForm
 * calls GetOther, which runs a sales-info procedure for the goods and operator. GetOther formats
 * each figure by its kind: quantities to four decimals, totals to two and prices to eight.
 * GetOther is also a web method, so the client can fetch the figures again. The grid comes from a
 * stored-procedure pager built with three delegates; its query runs the distribution procedure
 * with paging and goods parameters.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using D9.SQLMapper;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using StructureMap;
using System;
using System.Data;
using System.Web;

namespace D9.Report
{
    public class StockDistribution : ReportParent
    {
        public override void InitializeContext()
        {
            IniForm();
        }

        
        #region IniForm
        /// <summary>
        /// Copies all ten formatted figures from GetOther into the context under the same keys.
        /// </summary>
        private void IniForm()
        {
            Context["GoodsName"] = pageParams.GetValue<string>("GoodsName", string.Empty);
            var other = GetOther(pageParams.GetValue<int>("GoodsID"));
            Context["WeekSaleQty"] = other["WeekSaleQty"];
            Context["WeekSaleTotal"] = other["WeekSaleTotal"];
            Context["MonthSaleQty"] = other["MonthSaleQty"];
            Context["MonthSaleTotal"] = other["MonthSaleTotal"];
            Context["YearSaleQty"] = other["YearSaleQty"];
            Context["YearSaleTotal"] = other["YearSaleTotal"];
            Context["SaleDisPrice"] = other["SaleDisPrice"];
            Context["BuyDisPrice"] = other["BuyDisPrice"];
            Context["AllQty"] = other["AllQty"];
            Context["AllTotal"] = other["AllTotal"];
        }
        private string ChangeQtyFormat(object number)
        {
            string money;
            if (System.Convert.ToDouble(number).ToString("0.####") != "")
            {
                money = System.Convert.ToDouble(number).ToString("0.####");
            }
            else
            {
                money = "0";
            }
            return money;
        }
        /// <summary>
        /// Same pattern with two decimals for totals, so 1234.567 gives "1234.57".
        /// </summary>
        private string ChangeTotalFormat(object number)
        {
            string money;
            if (System.Convert.ToDouble(number).ToString("0.##") != "")
            {
                money = System.Convert.ToDouble(number).ToString("0.##");
            }
            else
            {
                money = "0";
            }
            return money;
        }
        /// <summary>
        /// Same pattern with eight decimals for prices, so 0.123456789 gives "0.12345679".
        /// </summary>
        private string ChangeProceFormat(object number)
        {
            string money;
            if (System.Convert.ToDouble(number).ToString("0.########") != "")
            {
                money = System.Convert.ToDouble(number).ToString("0.########");
            }
            else
            {
                money = "0";
            }
            return money;
        }
        #endregion

        #region 获取信息

        /// <summary>
        /// Runs the sales-info procedure for one goods id, scoped to the logged-in operator. The
        /// task is disposed when the method returns.
        /// </summary>
        private DataTable GetOtherDate(int goodsID)
        {
            using (Task task = new Task(ConnectionString()))
            {
                task.AddParameter("@GoodsID", goodsID);
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                return task.ExecuteProcedure("UP_PD_GetSaleInfo");
            }
        }

        [WebMethod]
        public IHashObject GetOther(int goodsID)
        {
            // Precondition: the procedure returns at least one row, because every figure below is
            // read from Rows[0].
            var dataTable = GetOtherDate(goodsID);
            IHashObject retrunVal = new HashObject();
            retrunVal["WeekSaleQty"] = ChangeQtyFormat(dataTable.Rows[0]["WeekSaleQty"]);
            retrunVal["WeekSaleTotal"] = ChangeTotalFormat(dataTable.Rows[0]["WeekSaleTotal"]);
            retrunVal["MonthSaleQty"] = ChangeQtyFormat(dataTable.Rows[0]["MonthSaleQty"]);
            retrunVal["MonthSaleTotal"] = ChangeTotalFormat(dataTable.Rows[0]["MonthSaleTotal"]);
            retrunVal["YearSaleQty"] = ChangeQtyFormat(dataTable.Rows[0]["YearSaleQty"]);
            retrunVal["YearSaleTotal"] = ChangeTotalFormat(dataTable.Rows[0]["YearSaleTotal"]);
            retrunVal["SaleDisPrice"] = ChangeProceFormat(dataTable.Rows[0]["SaleDisPrice"]);
            retrunVal["BuyDisPrice"] = ChangeProceFormat(dataTable.Rows[0]["BuyDisPrice"]);
            retrunVal["AllQty"] = ChangeQtyFormat(dataTable.Rows[0]["AllQty"]);
            retrunVal["AllTotal"] = ChangeTotalFormat(dataTable.Rows[0]["AllTotal"]);
            return retrunVal;
        }
     
        #endregion

        protected override int GetMenuId()
        {
           return 0;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first delegate is true only when the parameters contain ClickFlag. The second
            // runs the distribution query, and the third returns null.
            return new GridSpPagerSource(pageParams,
               (param, task) => param.ContainsKey("ClickFlag"),
             (param, task) =>
             {
                 IResultData result = ObjectFactory.GetInstance<IResultData>();
                 // The command timeout is raised to 1500 for this procedure.
                 task.CommandTimeout = 1500;
                 // The paging defaults here are page 1 and 15 rows.
                 task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                 task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                 task.AddParameter("@GoodsID", param.GetValue<int>("GoodsID", 0));
                   task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                 // The procedure result passes through Utils.ConvfactorData before it is placed in
                 // result.Data.
                 var dataTable = Utils.ConvfactorData(task.ExecuteProcedure("UP_PD_QueryStockDistribution"));
                 result.Data = dataTable;
                 return result;
             },
                    (param, task) =>
                    {
                        return null;
                    });           
        }
        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            return null;
        }
    }
}
