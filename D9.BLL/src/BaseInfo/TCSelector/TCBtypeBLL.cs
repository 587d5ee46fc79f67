/*
 * Selector support for BtypeModel through three read-only lookups. Each one is a single TCBtypeDAL
 * call run inside CreateDbHelper, with its result copied out of the delegate into a local that is
 * then returned. GetLastSelectPage and GetLastSelectParID are keyed by the operator's id, and
 * GetParID by a type id.
 */
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCBtypeBLL")]
    [AutoCreateDAL]
    public class TCBtypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCBtypeDAL, BtypeModel>
    {
        /// <summary>
        /// 获取当前类别对应的父类别
        /// </summary>
        /// <param name="atypeID"></param>
        /// <returns></returns>
        public int GetParID(int atypeID)
        {
            // Defaults to 0 when the delegate assigns nothing.
            int retParID = 0;
            CreateDbHelper(delegate(Task db)
            {
                retParID = DAL.GetParID(atypeID);
            });
            return retParID;
        }

        /// <summary>
        /// 获取最后一次选择记录的那页
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            // An empty HashObject is the fallback result; operatorID and pageSize go to the DAL
            // unchanged.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Task db)
            {
                result = DAL.GetLastSelectPage(operatorID, pageSize);
            });
            return result;
        }

        /// <summary>
        /// 获取最后一次选择的父ID
        /// </summary>
        /// <returns></returns>
        public int GetLastSelectParID(int operatorID)
        {
            // Defaults to 0 when the delegate assigns nothing.
            int parID = 0;
            CreateDbHelper(delegate(Task db)
            {
                parID = DAL.GetLastSelectParID(operatorID);
            });
            return parID;
        }
    }
}
