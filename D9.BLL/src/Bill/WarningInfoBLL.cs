/*
 * Collects warning counts for the logged-in user into one hash object for display. Inside a single
 * CreateDbHelper scope it asks the DAL for several counts, each called with the current user's id.
 * These cover customer churn, overdue and near-overdue sale orders, buy orders and goods, and
 * stock upper and lower bound alerts. It then stores every count and the derived totals.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Bill;
using D9.Interface.Model;
using D9.Model.Bill;

namespace D9.BLL.Bill
{
    [AutoCreateDALAttribute()]
    public class WarningInfoBLL : BLLParent<WarningInfoDAL, Interface.Model.IModel>
    {

        public WarningInfoBLL() { }
        /// <summary>
        /// Lets a caller give the connection string for this instance.
        /// </summary>
        public WarningInfoBLL(string connstring)
        {
            this.ConnectionString = connstring;
        }

        public IHashObject GetWarningInfo()
        {
            IHashObject obj = new HashObject();
            CreateDbHelper(delegate(Task db)
            {
                int customerChurnCount = DAL.GetCustomerChurnCount(SessionManager.GetLoginUser().UserId);

                int overdueSaleOrderCount = DAL.GetSaleOrderOverdueCount(SessionManager.GetLoginUser().UserId);
                int alertSaleOrderCount = DAL.GetSaleOrderATOverdueCount(SessionManager.GetLoginUser().UserId);
                // Each group's alert total adds its overdue and near-overdue counts, e.g. 3
                // overdue and 2 near-overdue sale orders give SaleOrderAlertCount 5.
                int saleOrderAllCount = overdueSaleOrderCount + alertSaleOrderCount;

                int overBuyOrderCount = DAL.GetBuyOrderOverdueCount(SessionManager.GetLoginUser().UserId);
                int alertBuyOrderCount = DAL.GetBuyOrderATOverdueCount(SessionManager.GetLoginUser().UserId);
                int buyOrderAllCount = overBuyOrderCount + alertBuyOrderCount;

                int overGoodsCount = DAL.GetGoodsOverdueCount(SessionManager.GetLoginUser().UserId);
                int alertGoodsCount = DAL.GetGoodsATOverdueCount(SessionManager.GetLoginUser().UserId);
                int goodsAllCount = overGoodsCount + alertGoodsCount;

                int stockupalertCount = DAL.GetStockUpperBoundAlertCount(SessionManager.GetLoginUser().UserId);
                int stockdownalertCount = DAL.GetStockLowerBoundAlertCount(SessionManager.GetLoginUser().UserId);

                obj["CustomerChurnCount"] = customerChurnCount;
                obj["SaleOrderAlertCount"]= saleOrderAllCount;
                obj["SaleOrderOverdueCount"] = overdueSaleOrderCount;
                obj["SaleOrderATOverdueCount"] = alertSaleOrderCount;
                obj["BuyOrderAlertCount"] = buyOrderAllCount;
                obj["BuyOrderOverdueCount"] = overBuyOrderCount;
                obj["BuyOrderATOverdueCount"] = alertBuyOrderCount;
                obj["GoodsAlertCount"] = goodsAllCount;
                obj["GoodsOverdueCount"] = overGoodsCount;
                obj["GoodsATOverdueCount"] = alertGoodsCount;
                obj["StockUpperBoundAlertCount"] = stockupalertCount;
                obj["StockLowerBoundAlertCount"] = stockdownalertCount;

                // Sums churn, the three group totals and both stock counts, so each overdue or
                // near-overdue item is counted once. With churn 1, group totals 5, 0 and 2, and
                // stock counts 4 and 1, the total is 13.
                obj["AllAlertCount"] = customerChurnCount + saleOrderAllCount + buyOrderAllCount + goodsAllCount + stockupalertCount + stockdownalertCount;//所有预警信息
            });

            
            return obj;
        }

    }
}
