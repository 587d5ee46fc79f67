/*
 * Provides a login-protected page with one web method that saves drop-down item settings for a
 * bill definition.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;
using StructureMap;
using D9.Interface.Model;
using D9.BLL.SysSet;
using D9.Model.SysSet;
using D9.BLL;
using D9.DAL.SysSet;

namespace D9.SysSet
{
    [NeedLogin]
    public class SetDropDownItems : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public IResultData saveData(BillDefinedSetModel BillDefinedSet)
        {
            IResultData data = ObjectFactory.GetInstance<IResultData>();
            // The Task is opened on the session's connection string and disposed when the block
            // ends, after SaveDropDownData returns.
            using (var task = new Task(SessionManager.ConnectionString))
            {
                data = new BillDefinedSetDAL(task).SaveDropDownData(BillDefinedSet);
            }
            return data;
        }
    }
}
