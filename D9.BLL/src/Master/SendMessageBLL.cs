/*
 * Writes SMS (短信) send logs and reads account info for a user, both through static SendMessageDAL
 * methods. The log insert uses a CreateDB connection, and the lookup opens a Task on
 * LoadDataAccess.D9MasterConnectionString.
 */
using D9.Interface.Model;
using D9.DAL.Master;
using D9.Model.D9Master;
using Galbenia.Task;
using System.Data;
using D9.Common;




namespace D9.BLL.Master
{
    public class SendMessageBLL : BaseBLLParent
    {

        /// <summary>
        /// 新增短信日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData InsertSendMessageLog(SendMessageModel model)
        {
            using (var db = CreateDB())
            {
                return SendMessageDAL.InsertSendMessageLog(db, model);
            }
        }

        public DataTable GetZTInfoByUserID(int UserID, string MasterName)
        {
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                return SendMessageDAL.GetZTInfoByUserID(task, UserID,MasterName);
            }
        }


    }
}
