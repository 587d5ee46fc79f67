/*
 * Lists the units of measure of one goods item through a procedure, on a task supplied by the
 * caller.
 */
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 选择单位：商品的计量单位
    /// </summary>
    public class SelectUnitDAL : DALParent
    {
        public SelectUnitDAL()
        { }

        /// <summary>
        /// 商品的计量单位，每个单位一行，在调用方的连接上查询
        /// </summary>
        public IHashObjectList GetUnitData(int GoodsID, Task task)
        {
            // This replaces Db for the whole instance, so later calls on this object also run on
            // the caller's task.
            Db = task;
            Db.AddParameter("@GoodsID", GoodsID);
            return Db.ProcedureSelect("UP_BD_QueryGoodsUnitList");
        }
    }
}
