/*
 * Reads atype rows through TCMulAtypeDAL after completing the caller's filter with default values
 * and the logged-in operator's id.
 */
using D9.Interface.Model;
using System.Data;
using Galbenia.Web.Script;
using StructureMap;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCMulAtypeBLL")]
    [AutoCreateDAL]
    public class TCMulAtypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCMulAtypeDAL, IModel>
    {
        /// <summary>
        /// 获取收支类别数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetAtypeData(IHashObject param)
        {
            DataTable dt = new DataTable();

            // Defaults apply only to missing keys and are written into the caller's own object.
            // For example, a filter with PayRecType "R" keeps "R" and gains YRYP 1. param must not
            // be null.
            if (!param.ContainsKey("PayRecType"))
            {
                param["PayRecType"] = "P";
            }

            if (!param.ContainsKey("YRYP"))
            {
                param["YRYP"] = 1;
            }

            // OperatorID is always overwritten with the current user's id, even if the caller set
            // one.
            param["OperatorID"] = SessionManager.GetLoginUser().UserId;
            CreateDbHelper(delegate(Galbenia.Task.Task db) { dt = DAL.GetAtypeData(param); });
            return dt;
        }

    }
}
