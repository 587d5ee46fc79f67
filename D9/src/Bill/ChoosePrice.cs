/*
 * Loads a goods price grid for the page, together with one price level whose id and display name
 * also go to the view. Initialize calls GoodsPrice with the page parameters. GoodsPrice runs
 * UP_PD_GetGoodsPrice and reads two result sets: the grid rows and an optional price-level row.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;
using D9.BLL;

namespace D9.Bill
{
    [NeedLogin()]
    public class ChoosePrice:Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject PriceLvl =new HashObject();
            // GoodsPrice replaces PriceLvl through the ref parameter, so the HashObject created
            // just above is discarded.
            this.Context["GridDataSource"] = GoodsPrice(pageParams , ref PriceLvl);
            // If the second result set had no rows, these reads fall back to 0 and an empty
            // string.
            this.Context["PriceLvl"] =PriceLvl.GetValue<int>("priceid",0);
            this.Context["DisplayName"] = PriceLvl.GetValue<string>("displayname", "");
        }


        /// <summary>
        /// 取商品各级价格
        /// </summary>
        /// <param name="param"></param>
        /// <param name="PriceLvl"></param>
        /// <returns></returns>
        private DataTable GoodsPrice(IHashObject param ,ref IHashObject PriceLvl)
        {
            DataTable tb = new DataTable();
            // UserID is written into the caller's pageParams object itself, so it is also visible
            // to later readers of pageParams.
            param["UserID"] = SessionManager.UserID;
                    using (Galbenia.Task.Task taskhelper = new Galbenia.Task.Task(SessionManager.ConnectionString))
                    {
                        // At least two result tables are needed; indexing tableArry[1] throws if
                        // the procedure returns fewer.
                        DataTable[] tableArry = taskhelper.ExecuteProcedureEx("UP_PD_GetGoodsPrice", param);
                        tb = tableArry[0];
                       
                        PriceLvl = new HashObject();
                        DataTable priceTable = tableArry[1];
                        if (priceTable.Rows.Count != 0)
                        {
                            PriceLvl["priceid"] = priceTable.Rows[0][0];
                            PriceLvl["displayname"] = priceTable.Rows[0][1];
                        }
                    }
            return tb;
            
        }

    }
}
