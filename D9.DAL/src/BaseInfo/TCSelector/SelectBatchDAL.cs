using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 批次选择
    /// </summary>
    public class SelectBatchDAL : DALParent
    {
        /// <summary>
        /// 商品在仓库中的批次 (GoodsID, WhsID, Ppt1ID, Ppt2ID, BatchNumber, WhsPtID, IsNegative ...),
        /// handed to the procedure as its parameter set like the other selector lists.
        /// </summary>
        public DataTable GetBatchData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCBatchList", param);
        }
    }
}
