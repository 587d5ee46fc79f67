/*
 * Wraps SelectBatchDAL's batch query. It fills defaults for missing filter keys, then runs the
 * query inside a CreateDbHelper delegate and returns the captured table.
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
    /// 批次
    /// </summary>
    [Pluggable("SelectBatchBLL")]
    [AutoCreateDAL]
    public class SelectBatchBLL : BLLParent<SelectBatchDAL, Interface.Model.IModel>
    {
        /// <summary>
        /// 批次查询
        /// </summary>
        /// <param name="param">查询过滤参数</param>
        /// <returns>DataTable 查询结果集</returns>
        public DataTable GetBatchData(IHashObject param)
        {
            DataTable dt = new DataTable();
            // Missing keys get neutral defaults: 0 for Ppt1ID, Ppt2ID and WhsPtID, and an empty
            // BatchNumber, so the DAL always sees all four. Keys already present, even with null,
            // are kept, and the caller's param is changed in place.
            if (!param.ContainsKey("Ppt1ID"))
                param["Ppt1ID"] = 0;
            if (!param.ContainsKey("Ppt2ID"))
                param["Ppt2ID"] = 0;
            if (!param.ContainsKey("BatchNumber"))
                param["BatchNumber"] = "";
            // 过滤仓位
            if (!param.ContainsKey("WhsPtID"))
                param["WhsPtID"] = 0;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.GetBatchData(param);
            });
            return dt;
        }
    }
}
