/*
 * Selector support for departments (DeptModel) through TCDtypeDAL: a parent lookup by department
 * id, plus the operator's last selected page and parent id. Each method runs one DAL call inside
 * CreateDbHelper and returns the local the delegate assigned, so a delegate that never runs leaves
 * the starting value in place.
 */
using D9.DAL.BaseInfo.TCSelector;
using D9.Interface.Model;
using StructureMap;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Model.BaseInfo;
using Galbenia.Web;

namespace D9.BLL.BaseInfo.TCSelector.TCDtypeBLL
{
    [Pluggable("TCDtypeBLL")]
    [AutoCreateDAL]
    public class TCDtypeBLL : BLLParent<TCDtypeDAL, DeptModel>
    {
        /// <summary>
        /// 根据部门ID，获取父级部门ID
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public int GetParID(int deptId)
        {
            // 0 comes back if the delegate assigns nothing.
            int retParID = 0;
            CreateDbHelper(delegate(Task db)
            {
                retParID = DAL.GetParID(deptId);
            });
            return retParID;
        }

        /// <summary>
        /// 获取最后一次选择记录的那页
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            // Falls back to an empty HashObject; operatorID and pageSize go to the DAL unchanged.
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
            // Defaults to 0, as in GetParID.
            int parID = 0;
            CreateDbHelper(delegate(Task db)
            {
                parID = DAL.GetLastSelectParID(operatorID);
            });
            return parID;
        }
    }
}
