/*
 * Selector support for KtypeModel through TCKtypeDAL: a parent lookup by whsID, plus the
 * operator's last selected page and parent id, the last two also keyed by an inOutType string.
 * Each method wraps one DAL call in CreateDbHelper and returns the local it assigned.
 */
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCKtypeBLL")]
    [AutoCreateDAL]
    public class TCKtypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCKtypeDAL, KtypeModel>
    {
        /// <summary>
        /// 根据WhsID，获取父级WhsID
        /// </summary>
        /// <param name="whsID"></param>
        /// <returns></returns>
        public int GetParID(int whsID)
        {
            // 0 if the delegate assigns nothing.
            int retParID = 0;
            CreateDbHelper(delegate(Task db)
            {
                retParID = DAL.GetParID(whsID);
            });
            return retParID;
        }

        /// <summary>
        /// 获取最后一次选择记录的那页
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize, string inOutType)
        {
            // An empty HashObject is returned if the delegate assigns nothing; inOutType is passed
            // through as given.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Task db)
            {
                result = DAL.GetLastSelectPage(operatorID, pageSize, inOutType);
            });
            return result;
        }

        /// <summary>
        /// 获取最后一次选择的父ID
        /// </summary>
        /// <returns></returns>
        public int GetLastSelectParID(int operatorID, string inOutType)
        {
            // Defaults to 0; inOutType goes to the DAL exactly as given.
            int parID = 0;
            CreateDbHelper(delegate(Task db)
            {
                parID = DAL.GetLastSelectParID(operatorID, inOutType);
            });
            return parID;
        }
    }
}
