/*
 * Reads and adjusts how one goods item's stock in one warehouse is spread over properties and
 * positions, through the Db task given to the constructor. Each reading method adds its parameters
 * to that task just before the single SQL text or procedure that uses them. Save instead passes
 * the page's data straight to the procedure. GetPptNum and HasBatchStock return scalar answers the
 * page can use to decide how to show the grid.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.Report.Stock
{
    /// <summary>
    /// 属性货位调整：一个仓库中一个商品的库存（PD_GoodsStock）、它的属性数，
    /// 按属性和货位的分布及其调整（存储过程）。
    /// </summary>
    public class AdjustWhsPtDAL : DALParent
    {
        public AdjustWhsPtDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 商品在仓库中的库存行（StockID、GoodsID、Qty）；没有库存时为 null
        /// </summary>
        public DataRow GetGoodsStockQty(int whsID, int goodsID)
        {
            Db.AddParameter("@WhsID", whsID);
            Db.AddParameter("@GoodsID", goodsID);
            return Db.ExecuteFirstRowSQL("SELECT StockID, GoodsID, Qty FROM PD_GoodsStock WHERE WhsID = @WhsID AND GoodsID = @GoodsID");
        }

        /// <summary>
        /// 库存按属性和货位的分布
        /// </summary>
        public DataTable GetGridData(int whsID, int goodsID)
        {
            Db.AddParameter("@WhsID", whsID);
            Db.AddParameter("@GoodsID", goodsID);
            return Db.ExecuteProcedure("UP_PD_QueryAdjustWhsPtDetail");
        }

        /// <summary>
        /// 商品属性组中的属性1、属性2个数（一行：Ppt1、Ppt2；没有属性时为 0）
        /// </summary>
        public DataTable GetPptNum(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            // NULLIF turns a 0 id into NULL so COUNT DISTINCT skips it; for example, Ppt1ID values
            // 3, 3, 5 and 0 give Ppt1 = 2. As an aggregate with no GROUP BY, the query returns one
            // row even for an unknown GoodsID.
            return Db.ExecuteSQL(@"SELECT COUNT(DISTINCT NULLIF(c.Ppt1ID, 0)) AS Ppt1, COUNT(DISTINCT NULLIF(c.Ppt2ID, 0)) AS Ppt2
                FROM BD_Goods a LEFT JOIN BD_Goods_PptGroup c ON a.PptGroupID = c.PptGroupID WHERE a.GoodsID = @GoodsID");
        }

        /// <summary>
        /// 保存调整（参数取自 data 中与过程参数同名的项）
        /// </summary>
        public void Save(IHashObject data)
        {
            Db.ExecuteProcedure("UP_PD_SaveAdjustWhsPt", data);
        }

        /// <summary>
        /// 商品是否有批次库存
        /// </summary>
        public bool HasBatchStock(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            DataTable table = Db.ExecuteProcedure("UP_PD_CheckGoodsBatch");
            // The result is false when no table, no row or a NULL first cell comes back. Otherwise
            // the first column is converted, so 1 gives true and 0 gives false.
            return table != null && table.Rows.Count > 0 && !(table.Rows[0][0] is DBNull) && Convert.ToBoolean(table.Rows[0][0]);
        }
    }
}
