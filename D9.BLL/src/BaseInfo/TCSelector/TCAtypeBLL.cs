/*
 * Fund-account selector support on TCAtypeDAL: three lookups, each passing its arguments to the
 * same-named DAL method. The call runs inside a CreateDbHelper delegate, and the method returns
 * the captured value. financeType is forwarded on every call, and the operator-based lookups also
 * take the operator ID.
 */
using Galbenia.Web;
using D9.BLL;
using D9.DAL.BaseInfo.TCSelector;
using D9.Model;
using Galbenia.Web.Script;
using StructureMap;

namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 资金账户
    /// </summary>
    [Pluggable("TCAtypeBLL")]
    [AutoCreateDAL]
    public class TCAtypeBLL : BLLParent<TCAtypeDAL, BDFinanceModel>
    {
        /// <summary>
        /// 获取资金账户的父ID
        /// </summary>
        /// <param name="atypeID">资金账户ID</param>
        /// <param name="financeType">收支类别</param>
        /// <returns>父节点ID</returns>
        public int GetParID(int atypeID,int financeType)
        {
            // 0 is returned if the delegate does not assign a parent ID.
            int retParID =0;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                retParID = DAL.GetParID(atypeID,financeType);
            });
            return retParID;
        }
        /// <summary>
        /// 记住上次选择的记录
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID,int pageSize,int financeType)
        {
            // operatorID, pageSize and financeType are forwarded as given; an empty HashObject
            // comes back if nothing is assigned.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetLastSelectPage(operatorID, pageSize, financeType);
            });
            return result;
        }

        public int GetLastSelectParID(int operatorID, int financeType)
        {
            // Same default of 0 as GetParID when the delegate assigns nothing.
            int parID =0;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                parID = DAL.GetLastSelectParID(operatorID, financeType);
            });
            return parID;
        }
    }
}
