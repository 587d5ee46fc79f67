/*
 * Edit page for one authorised MAC address in dbo.SS_MacAddr_Jur. Initialize loads the row named
 * by the ID page parameter into Context, and Save inserts a new row or updates the existing one
 * after rejecting a MAC address that another row already holds.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Interface;
using D9.Interface.Model;
using StructureMap;

namespace D9.SysSet
{
    /// <summary>
    /// 门店系统－系统设置（MAC地址授权）
    /// </summary>
    [NeedLogin]
    public class MacAddrEdit : Galbenia.Web.Script.Page
    {
        #region 初始化

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // info holds the selected row, or whatever SelectFirstRow returns when no row matches.
            Context["info"] = QueryDetail();
            Context["LabelStyle"] = D9Settings.LabelStyle;
        }

        #region 页面查询

        /// <summary>
        /// 详情查询
        /// </summary>
        /// <returns></returns>
        IHashObject QueryDetail()
        {
            IHashObject info = new HashObject();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@ID", pageParams["ID"]);
                info = task.SelectFirstRow(querySql);
            }
            return info;
        }

        #endregion
        #endregion

        #region 保存数据

        /// <summary>
        /// 保存功能页面信息
        /// </summary>
        [WebMethod]
        public IResultData Save(IHashObject obj)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.IsSuccess = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // An ID of 0 marks a new record; any other value names the row to update.
                int id = Convert.ToInt32(obj["ID"]);//ID等于0则新增,否则修改
                task.AddParameter("@MacAddr",obj["MacAddr"]);
                task.AddParameter("ID", id);
                // A nonzero count means another row already has this address, so the method
                // returns early with IsSuccess false and the message in CustomData.
                if (task.ExecuteIntSQL(checkExistSql) != 0)
                {
                    result.CustomData = "Mac地址已存在！";
                    return result;
                }
                bool isAdd = id == 0;
                if (isAdd)//判断业务类型
                {
                    // Only new rows record the creator and creation time; updates leave them as
                    // they are, because updateSql sets just MacAddr and Remark.
                    task.AddParameter("@Creator", SessionManager.UserID);
                    task.AddParameter("@CreateTime", DateTime.Now);
                }
                else
                {
                    task.AddParameter("@ID", id);
                }
                task.AddParameter("@MacAddr", obj["MacAddr"]);
                task.AddParameter("@Remark", obj["Remark"]);
                task.ExecuteNonQuerySQL(isAdd ? addSql : updateSql);
               
                result.IsSuccess = true;
            }
            return result;
        }
        #endregion

        private string querySql = @"SELECT [ID],[MacAddr],[Remark],[Creator],[CreateTime] FROM [dbo].[SS_MacAddr_Jur] WHERE [ID] = @ID";
        private string addSql = @"INSERT INTO [dbo].[SS_MacAddr_Jur]([MacAddr],[Remark],[Creator],[CreateTime]) VALUES (@MacAddr, @Remark, @Creator, @CreateTime)";
        private string updateSql = @"UPDATE [dbo].[SS_MacAddr_Jur] SET [MacAddr] = @MacAddr,[Remark] = @Remark WHERE ID = @ID";
        /// <summary>
        /// Rows with the ID being saved are excluded, so an existing record can keep its own
        /// address, while a new record with ID 0 is compared against every row whose ID is not 0.
        /// </summary>
        private string checkExistSql = @"SELECT COUNT(1) FROM [dbo].[SS_MacAddr_Jur] WHERE [MacAddr] = @MacAddr AND ID <> @ID";
    }
}
