/*
 * Returns VIP card type rows from TCVipCardTypeDAL for the caller's filter, read inside
 * CreateDbHelper.
 */
using D9.Interface.Model;
using System.Data;
using Galbenia.Web.Script;
using StructureMap;


namespace D9.BLL.BaseInfo.TCSelector
{
    [Pluggable("TCVipCardTypeBLL")]
    [AutoCreateDAL]
    public class TCVipCardTypeBLL : BLLParent<DAL.BaseInfo.TCSelector.TCVipCardTypeDAL, IModel>
    {
        /// <summary>
        /// 获取会员卡类型数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetVipCardTypeData(IHashObject param)
        {
            // Unlike the atype selector, param is passed on unchanged, with no defaults or
            // operator id added; an empty table is the fallback.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db) { dt = DAL.GetVipCardTypeData(param); });
            return dt;
        }

    }
}
