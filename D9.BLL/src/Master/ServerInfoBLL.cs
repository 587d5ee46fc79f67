/*
 * Performs platform server-info operations on a connection string given by the caller. Each method
 * opens its own Task on it and passes the Task to the shared DAL instance. The using block
 * disposes the Task once the DAL's result is returned.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Master;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System.Data;


namespace D9.BLL.Master
{
    public class ServerInfoBLL : BaseBLLParent
    {
        ServerInfoDAL dal = new ServerInfoDAL();

        #region 平台管理基础资料
        public IResultData doSaveServerInfo(string connString, IHashObject data)
        {
            using (Task db = new Task(connString))
            {
                return dal.doSaveServerInfo(db, data);
            }
        }

        public DataTable GetRDSAreaInfo(string connString)
        {
            using (Task db = new Task(connString))
            {
                return dal.GetRDSAreaInfo(db);
            }
        }
        #endregion
    }
}
