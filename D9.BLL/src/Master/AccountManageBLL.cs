/*
 * Business layer for the master console's account (账套) management. Most methods open their own
 * connection, call one static AccountManageDAL method and return its result, disposing the
 * connection on exit. List queries run on a Galbenia.Task.Task over a connection string the caller
 * supplies, and they pass the logged-in administrator taken from MasterSessionManager.
 * Account-list changes use the default CreateDB connection. Menu, admin-password and product-info
 * work goes through ServerConnection.Get to reach the server that hosts the account database. Only
 * the web-menu edits validate their input here, and they do it before any connection is opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.Master;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;

namespace D9.BLL.Master
{
    public class AccountManageBLL : BaseBLLParent
    {
        private AccountManageDAL adminLoginDAL;

        public AccountManageBLL()
        {
            this.adminLoginDAL = new AccountManageDAL();
        }

        /// <summary>
        /// Reads the account list through a Task on connString. It passes serverKey, the filter
        /// values in Params and the session administrator's ID from
        /// MasterSessionManager.GetMasterID.
        /// </summary>
        public DataTable GetAccountInfo(string serverKey, string connString, IHashObject Params)
        {
            using (var task = new Galbenia.Task.Task(connString))
            {
                return AccountManageDAL.GetAccountInfo(task, serverKey, Params, MasterSessionManager.GetMasterID);
            }
        }

        /// <summary>
        /// Follows the same pattern for historical accounts, but gives the DAL both the session
        /// administrator's name and ID.
        /// </summary>
        public DataTable GetHisAccountInfo(string serverKey, string connString, IHashObject Params)
        {
            using (var task = new Galbenia.Task.Task(connString))
            {
                return AccountManageDAL.GetHisAccountInfo(task, Params, MasterSessionManager.GetMasterName, MasterSessionManager.GetMasterID);
            }
        }

        /// <summary>
        /// Each account-state method below wraps a single DAL call in its own CreateDB connection,
        /// so consecutive calls run on separate connections.
        /// </summary>
        public IResultData StopAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.StopAccount(db, model);
            }
        }

        public IResultData StartAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.StartAccount(db, model);
            }
        }

        public IResultData DeleteAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.DeleteAccount(db, model);
            }
        }

        public IResultData DeleteHistoryAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.DeleteHistoryAccount(db, model);
            }
        }

        public IResultData setVerificationCode(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.setVerificationCode(db, model);
            }
        }



        /// <summary>
        /// 修改加密锁的有效日期
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData doModifyCloudExDate(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyCloudExDate(db, model);
            }
        }

        /// <summary>
        /// 修改经销商信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isasaveall"></param>
        /// <returns></returns>
        public IResultData doModifyDealerInfo(D9.Model.D9AccountModel model, int isasaveall)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyDealerInfo(db, model,isasaveall);
            }
        }

        /// <summary>
        /// 停用（Deleted 为1）或启用账套
        /// </summary>
        public IResultData Start_StopAccount(D9.Model.D9AccountModel model)
        {
            // Deleted carries the requested state: 1 goes to StopAccount, and every other value,
            // for example 0, goes to StartAccount.
            return model.Deleted == 1 ? StopAccount(model) : StartAccount(model);
        }

        /// <summary>
        /// 切换账套是否允许同一操作员同时登录
        /// </summary>
        public IResultData doOperatConcurrent(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                // Both toggles share ToggleAccountFlag. The first string names the flag column
                // being switched, and the second is the Chinese label passed along with it.
                return AccountManageDAL.ToggleAccountFlag(db, model, "AllowConcurrent", "同时登录");
            }
        }

        /// <summary>
        /// 切换账套是否检查在线用户
        /// </summary>
        public IResultData doOperatOnlineUserCheck(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.ToggleAccountFlag(db, model, "OnlineUserCheck", "在线用户检查");
            }
        }

        /// <summary>
        /// 修改云到期日
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer（账套列表在主库，不因服务器而不同）</param>
        public IResultData doModifyCloudExDate(D9.Model.D9AccountModel model, int isMultiServer)
        {
            // Delegates to the one-argument overload, which writes through the default CreateDB
            // connection. The account list sits in the master database, so the server setting does
            // not change the target.
            return doModifyCloudExDate(model);
        }

        /// <summary>
        /// 修改到期提醒天数
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer（账套列表在主库，不因服务器而不同）</param>
        public IResultData doModifyExWarnDate(D9.Model.D9AccountModel model, int isMultiServer)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyExWarnDate(db, model);
            }
        }

        /// <summary>
        /// 清除账套系统管理员的密码（账套库在 model.ServerID 的服务器上）
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData doClareAdminPWD(D9.Model.D9AccountModel model, int isMultiServer)
        {
            // The connection targets the server in model.ServerID, resolved by
            // ServerConnection.Get with the isMultiServer setting, because the account database
            // holding that admin user lives on that server.
            using (var db = CreateDB(ServerConnection.Get(model.ServerID, isMultiServer, string.Empty)))
            {
                return AccountManageDAL.doClareAdminPWD(db, model);
            }
        }

        /// <summary>
        /// 账套的网页菜单（CustomData 为菜单表）
        /// </summary>
        /// <param name="param">账套（ServerID、DbName）</param>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData GetWebMenuData(D9.Model.D9AccountModel param, int isMultiServer)
        {
            using (var db = CreateDB(ServerConnection.Get(param.ServerID, isMultiServer, param.DbName)))
            {
                // Wraps the DAL result as CustomData in a success result with ErrorCode 0. Nothing
                // here reports a failure, so a DAL exception propagates to the caller.
                return new ResultData { ErrorCode = 0, IsSuccess = true, CustomData = AccountManageDAL.GetWebMenuData(db) };
            }
        }

        /// <summary>
        /// 保存账套显示的网页菜单；没有选中的菜单时不修改
        /// </summary>
        /// <param name="menuIds">选中的菜单ID，逗号分隔</param>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData ModifyWebMenuData(D9.Model.D9AccountModel model, string menuIds, int isMultiServer)
        {
            // Parses the comma list before touching any database. "3, 7,,12" gives [3, 7, 12],
            // because empty entries are dropped and each piece is trimmed. "3,x" stops at "x" and
            // returns ErrorCode -1 with a message. A blank piece, such as the space in "3, ,5",
            // survives RemoveEmptyEntries, trims to nothing and also fails.
            List<int> ids = new List<int>();
            foreach (string id in (menuIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int menuId;
                if (!int.TryParse(id.Trim(), out menuId))
                {
                    return new ResultData { ErrorCode = -1, Msg = "菜单ID " + id + " 不正确" };
                }
                ids.Add(menuId);
            }
            // A null or empty menuIds yields no IDs, so the method returns success without opening
            // a connection.
            if (ids.Count == 0)
            {
                return new ResultData { ErrorCode = 0, IsSuccess = true, Msg = "操作成功" };
            }
            using (var db = CreateDB(ServerConnection.Get(model.ServerID, isMultiServer, model.DbName)))
            {
                return AccountManageDAL.ModifyWebMenuData(db, model, ids);
            }
        }

        /// <summary>
        /// 修改账套一个网页菜单的显示名称
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData ModifyMenuCaption(D9.Model.D9AccountModel model, string menuId, string caption, int isMultiServer)
        {
            // A null or empty menuId counts as nothing to do and returns success. A non-numeric
            // one such as "a1" returns ErrorCode -1 before any connection is opened.
            if (string.IsNullOrEmpty(menuId))
            {
                return new ResultData { ErrorCode = 0, IsSuccess = true, Msg = "操作成功" };
            }
            int id;
            if (!int.TryParse(menuId, out id))
            {
                return new ResultData { ErrorCode = -1, Msg = "菜单ID " + menuId + " 不正确" };
            }
            using (var db = CreateDB(ServerConnection.Get(model.ServerID, isMultiServer, model.DbName)))
            {
                return AccountManageDAL.ModifyMenuCaption(db, model, id, caption);
            }
        }

        /// <summary>
        /// 账套的产品信息；没有时为null
        /// </summary>
        /// <param name="param">账套（ServerID、DbName、AId、UserCode）</param>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public D9.Model.D9Master.AcProductInfoModel GetAcProductInfo(D9.Model.D9AccountModel param, int isMultiServer)
        {
            using (var db = CreateDB(ServerConnection.Get(param.ServerID, isMultiServer, param.DbName)))
            {
                return AccountManageDAL.GetAcProductInfo(db, param);
            }
        }

        /// <summary>
        /// 保存账套（服务器 serverid 上的数据库 dbname）的产品信息
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData doSaveProductInfo(D9.Model.D9Master.AcProductInfoModel data, int serverid, string dbname, int isMultiServer)
        {
            // Unlike the methods above, the target server and database come from the separate
            // serverid and dbname arguments, not from the model.
            using (var db = CreateDB(ServerConnection.Get(serverid, isMultiServer, dbname)))
            {
                return AccountManageDAL.doSaveProductInfo(db, data);
            }
        }
    }
}
