using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 单据类型选择
    /// </summary>
    public class TCBillTypeDAL : DALParent
    {
        /// <summary>
        /// 单据类型列表; param (SearchStr, ExactSearchStr, Type ...) is handed to the procedure as
        /// its parameter set, like the other selector lists.
        /// </summary>
        public DataTable GetBillData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCBillTypeList", param);
        }
    }
}
