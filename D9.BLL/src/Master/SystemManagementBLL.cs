/*
 * Registration management (注册管理) for the master console: user-count and login statistics queries,
 * plus salesman (业务人员) maintenance. Every method opens a Galbenia Task on the connection string
 * the caller passes and calls one method on the shared SystemManagementDAL instance. The task is
 * disposed before the result reaches the caller. Nothing here chooses the database, so the caller
 * must supply the right connection string.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Master;
using D9.DogHelper;
using D9.Interface.Model;
using D9.Model.D9Master;

namespace D9.BLL.Master
{
    /// <summary>
    /// 注册管理BLL
    /// </summary>
    public class SystemManagementBLL : BaseBLLParent
    {
        /// <summary>
        /// Created once per BLL object and reused by every method, with each call handing it a new
        /// Task.
        /// </summary>
        SystemManagementDAL dal = new SystemManagementDAL();
        /// <summary>
        /// 查询指测软件的用户数量
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="UserID"></param>
        /// <param name="MasterName"></param>
        /// <returns></returns>
        public System.Data.DataTable getUserCount(string connString, int UserID, string MasterName)
        {

            using (var task = new Task(connString))
            {
                return dal.getUserCount(task, UserID, MasterName);
            }
        }

        /// <summary>
        /// 获取指定用户登陆情况的管理员修改次数
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="begindate"></param>
        /// <param name="enddate"></param>
        /// <param name="UserID"></param>
        /// <param name="MasterName"></param>
        /// <param name="isquerybyusers"></param>
        /// <returns></returns>
        public IHashObject getDataAnalysisInfo(string connString, string begindate, string enddate, int UserID, string MasterName, int isquerybyusers)
        {

            using (var task = new Task(connString))
            {
                // The dates are passed on as raw strings, unparsed, together with the
                // isquerybyusers switch.
                return dal.getDataAnalysisInfo(task, begindate, enddate, UserID, MasterName, isquerybyusers);
            }
        }


        #region -[业务人员管理]-
        /// <summary>
        /// 保存业务人员信息(新增、编辑)
        /// </summary>
        /// <param name="connString">帐套的连接字符串</param>
        /// <param name="data">业务人员信息</param>
        /// <returns>操作成功失败</returns>
        public IResultData doSaveSalesman(string connString, IHashObject data)
        {
            using (var task = new Task(connString))
            {
                return dal.doSaveSalesman(task, data);
            }
        }

        /// <summary>
        /// 停用业务员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doStopSaleman(string connString, int id)
        {
            // Stop, start and delete take only the salesman ID and each opens a fresh task, so a
            // stop followed by a delete runs as two separate units.
            using (var task = new Task(connString))
            {
                return dal.doStopSaleman(task, id);
            }
        }

        /// <summary>
        /// 启用业务员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doStartSaleman(string connString, int id)
        {
            using (var task = new Task(connString))
            {
                return dal.doStartSaleman(task, id);
            }
        }

        /// <summary>
        /// 删除业务员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doDeleteSaleman(string connString, int id)
        {
            using (var task = new Task(connString))
            {
                return dal.doDeleteSaleman(task, id);
            }
        }

        /// <summary>
        /// 判断业务员账户是否已存在
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool doCheckUserIsExist(string connString, IHashObject data)
        {
            using (var task = new Task(connString))
            {
                return dal.doCheckUserIsExist(task, data);
            }
        }

        #endregion
    }
}
