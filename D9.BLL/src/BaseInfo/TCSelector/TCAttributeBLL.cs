/*
 * Forwards type, goods ID and PptID to TCAttributeDAL.GetGridData inside a CreateDbHelper
 * delegate. It returns the captured table, or an empty DataTable if none is assigned.
 */
using Galbenia.Web;
using D9.BLL;
using D9.DAL.BaseInfo.TCSelector;
using D9.Model;
using Galbenia.Web.Script;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 商品属性
    /// </summary>
    [Pluggable("TCAttributeBLL")]
    [AutoCreateDAL]
    public class TCAttributeBLL : BLLParent<TCAttributeDAL, Interface.Model.IModel>
    {
        public DataTable GetGridData(string type, int goodsID, int PptID)
        {
            DataTable result = new DataTable();

            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetGridData(type, goodsID, PptID);
            });
            return result;
        }
    }
}
