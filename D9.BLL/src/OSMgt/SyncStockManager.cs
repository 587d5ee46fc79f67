/*
 * Collects the distinct goods, property and warehouse combinations touched by a posted bill, for
 * stock synchronisation. QueryGoodsList first looks up the bill type's header and detail table
 * names in PD_BillType, then queries those tables for the bill number. Transfer bills use the
 * query that covers both in- and out-warehouses. AddGoodsDetatil converts the resulting rows into
 * GoodsDetail items, while IsStockRelatedBill and IsMultiWhsBill classify bill types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galbenia.Web.Script;
using D9.Model.Bill;
using D9.Model.OSMgt;
using Galbenia.Task;

namespace D9.BLL.OSMgt
{
    public class SyncStockManager
    {
        private static string queryTableSql = @"SELECT BillTable, BillDetail FROM dbo.PD_BillType WHERE BillTypeID = @BillTypeID";

        public static IHashObjectList QueryGoodsList(Task task, IHashObject obj)
        {
            task.AddParameter("@BillTypeID", obj["BillTypeID"]);
            IHashObject query = task.SelectFirstRow(queryTableSql);
            IHashObjectList queryList = new HashObjectList();

            // An unknown BillTypeID leaves query null, so the method returns an empty list without
            // a second query.
            if (query != null)
            {
                task.AddParameter("@BillNo", obj["BillNo"]);

                BillType billType = default(BillType);
                // If BillTypeID's text is neither a BillType name nor a number, billType stays
                // default(BillType), and that value then decides the query.
                Enum.TryParse(obj["BillTypeID"].ToString(), out billType);

                string sql = IsMultiWhsBill(billType) ? queryGoodsForMutilWhsSql : queryGoodsSql;

                // The table names from PD_BillType are formatted into the SQL text, while the bill
                // number stays a parameter.
                IHashObjectList list = task.Select(String.Format(sql, query["BillTable"], query["BillDetail"]));

                if (list == null)
                {
                    list = new HashObjectList();
                }

                queryList = list;
            }

            return queryList;
        }

        /// <summary>
        /// Only non-draft bills (IsDraft = 0) yield rows.
        /// </summary>
        private static string queryGoodsSql = @"SELECT DISTINCT d.GoodsID, d.Ppt1ID, d.Ppt2ID, d.WhsID FROM dbo.{0} b INNER JOIN dbo.{1} d ON b.BillNo = d.BillNo WHERE b.BillNo = @BillNo AND b.IsDraft = 0";

        /// <summary>
        /// The UNION lists each goods line once for its in-warehouse and once for its
        /// out-warehouse. Moving goods 5 from warehouse 1 to 2 gives rows (5, …, 2) and (5, …, 1),
        /// and the UNION also removes duplicate rows.
        /// </summary>
        private static string queryGoodsForMutilWhsSql = @"SELECT DISTINCT d.GoodsID, d.Ppt1ID, d.Ppt2ID, d.InWhsID AS WhsID FROM dbo.{0} b INNER JOIN dbo.{1} d ON b.BillNo = d.BillNo WHERE b.BillNo = @BillNo AND b.IsDraft = 0
                                                           UNION SELECT DISTINCT d.GoodsID, d.Ppt1ID, d.Ppt2ID, d.OutWhsID AS WhsID FROM dbo.{0} b INNER JOIN dbo.{1} d ON b.BillNo = d.BillNo WHERE b.BillNo = @BillNo AND b.IsDraft = 0";

        /// <summary>
        /// Appends to the caller's list rather than replacing it, converting each column with
        /// Convert.ToInt32.
        /// </summary>
        public static void AddGoodsDetatil(IHashObjectList list, ref List<GoodsDetail> listGoods)
        {
            foreach (var item in list)
            {
                listGoods.Add(new GoodsDetail()
                {
                    GoodsID = Convert.ToInt32(item["GoodsID"]),
                    Ppt1ID = Convert.ToInt32(item["Ppt1ID"]),
                    Ppt2ID = Convert.ToInt32(item["Ppt2ID"]),
                    WhsID = Convert.ToInt32(item["WhsID"])
                });
            }
        }

        public static bool IsStockRelatedBill(BillType billType)
        {
            return billType == BillType.BuyBill ||
                   billType == BillType.BuyBackBill ||
                   billType == BillType.SaleBill ||
                   billType == BillType.SaleBackBill ||
                   billType == BillType.AllotBill ||
                   billType == BillType.StockCheckBill ||
                   billType == BillType.BumAssembly ||
                   billType == BillType.AssemblyBill ||
                   billType == BillType.库存调整单 ||
                   billType == BillType.采购款到发货 ||
                   billType == BillType.调拨退货单;
        }

        public static bool IsMultiWhsBill(BillType billType)
        {
            return billType == BillType.AllotBill || billType == BillType.调拨退货单;
        }
    }
}
