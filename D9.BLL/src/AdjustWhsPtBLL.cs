/*
 * Reads and saves stock adjustments for one goods item in one warehouse, broken down by attribute
 * and location. Every method opens its own Task on SessionManager.ConnectionString and passes it
 * to a new AdjustWhsPtDAL. The using block disposes that Task when the call returns, so calls
 * share no connection or transaction. Only Save wraps its work in a transaction.
 */
using System.Data;
using D9.DAL.Report.Stock;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.BLL
{
    /// <summary>
    /// 属性货位调整（库存报表的调整页），在当前账套的连接上
    /// </summary>
    public class AdjustWhsPtBLL
    {
        /// <summary>
        /// 商品在仓库中的库存行（StockID、GoodsID、Qty）；没有库存时为 null
        /// </summary>
        public DataRow GetGoodsStockQty(int whsID, int goodsID)
        {
            // The returned row stays usable after the connection is disposed, because DataRow data
            // is held in memory.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                return new AdjustWhsPtDAL(task).GetGoodsStockQty(whsID, goodsID);
            }
        }

        /// <summary>
        /// 库存按属性和货位的分布
        /// </summary>
        public DataTable GetGridData(int whsID, int goodsID)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                return new AdjustWhsPtDAL(task).GetGridData(whsID, goodsID);
            }
        }

        /// <summary>
        /// 商品的属性1、属性2个数
        /// </summary>
        public DataTable GetPptNum(int goodsID)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                return new AdjustWhsPtDAL(task).GetPptNum(goodsID);
            }
        }

        /// <summary>
        /// 在一个事务中保存调整；失败时回滚并返回 false
        /// </summary>
        public bool Save(IHashObject obj)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The transaction begins before the DAL writes, so a failure part way through
                // leaves nothing saved.
                task.BeginTransaction();
                try
                {
                    new AdjustWhsPtDAL(task).Save(obj);
                    task.CommitTransaction();
                    return true;
                }
                catch (System.Exception)
                {
                    // The exception is swallowed after rollback; the caller sees only false, with
                    // no message and no log entry.
                    task.RollbackTransaction();
                    return false;
                }
            }
        }

        /// <summary>
        /// 商品是否有批次库存
        /// </summary>
        public bool GetGoodsBath(int goodsID)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                return new AdjustWhsPtDAL(task).HasBatchStock(goodsID);
            }
        }
    }
}
