/*
 * Forwards a query filter, unchanged and with no defaults added, to
 * MonthProcSelectDAL.GetMonthProcData inside a CreateDbHelper delegate. It returns the captured
 * table, or an empty DataTable if the delegate assigns none.
 */
using Galbenia.Web;
using D9.BLL;
using D9.DAL.BaseInfo.TCSelector;

using Galbenia.Web.Script;
using StructureMap;
using System.Data;


namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 月结期间
    /// </summary>
    [Pluggable("MonthProcSelectBLL")]
    [AutoCreateDAL]
    public class MonthProcSelectBLL : BLLParent<MonthProcSelectDAL, Interface.Model.IModel>
    {
        /// <summary>
        /// 获取月结期间数据
        /// </summary>
        /// <param name="param">查询过滤参数</param>
        /// <returns>DataTable 月结期间信息</returns>
        public DataTable GetMonthProcData(IHashObject param)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.GetMonthProcData(param);
            });
            return dt;
        }
    }
}
