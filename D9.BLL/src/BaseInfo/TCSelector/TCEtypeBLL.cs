/*
 * Selector support for EtypeModel through TCEtypeDAL. It finds the department id for a given
 * elyID, and the operator's last selected page within a department. Both methods run one DAL call
 * inside CreateDbHelper and return the value the delegate assigned.
 */
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCEtypeBLL")]
    [AutoCreateDAL]
    public class TCEtypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCEtypeDAL, EtypeModel>
    {
        /// <summary>
        /// 获取当前经营人员所属的部门ID
        /// </summary>
        /// <param name="elyID"></param>
        /// <returns></returns>
        public int GetDeptID(int elyID)
        {
            // 0 is returned if the delegate assigns nothing.
            int deptID = 0;
            CreateDbHelper(delegate(Task db)
            {
                deptID = DAL.GetDeptID(elyID);
            });
            return deptID;
        }

        /// <summary>
        /// 获取最后一次选择记录的那页
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int deptID, int pageSize)
        {
            // deptID is passed along with operatorID and pageSize; an empty HashObject is the
            // fallback.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Task db)
            {
                result = DAL.GetLastSelectPage(operatorID, deptID, pageSize);
            });
            return result;
        }
    }
}
