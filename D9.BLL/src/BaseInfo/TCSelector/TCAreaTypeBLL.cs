/*
 * Looks up the parent id of an area (AreaTypeModel) by running TCAreaTypeDAL.GetParID inside
 * CreateDbHelper and returning the value the delegate assigned.
 */
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web;

namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCAreaTypeBLL")]
    [AutoCreateDAL]
    public class TCAreaTypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCAreaTypeDAL, AreaTypeModel>
    {
        /// <summary>
        /// 根据区域id，获取区域父id
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public int GetParID(int deptId)
        {
            // 0 is returned if the delegate assigns nothing.
            int retParID = 0;
            CreateDbHelper(delegate(Task db)
            {
                retParID = DAL.GetParID(deptId);
            });
            return retParID;
        }
    }
}
