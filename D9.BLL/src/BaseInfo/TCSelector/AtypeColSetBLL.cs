/*
 * Thin wrapper over AtypeColSetDAL that exposes two account lists as DataTables, from InAtypeList
 * and OutAtypeList. Each runs its DAL call inside a CreateDbHelper delegate and returns the
 * captured table, or an empty table if none is assigned.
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
    /// 彩码栏目
    /// </summary>
    [Pluggable("AtypeColSetBLL")]
    [AutoCreateDAL]
    public class AtypeColSetBLL : BLLParent<AtypeColSetDAL, Interface.Model.IModel>
    {
        public DataTable InAtypeList()
        {
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.InAtypeList();
            });
            return dt;
        }
        public DataTable OutAtypeList()
        {
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.OutAtypeList();
            });
            return dt;
        }
    }
}
