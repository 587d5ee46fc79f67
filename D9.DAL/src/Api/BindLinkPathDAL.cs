/*
 * Replaces the access addresses recorded for a registered server. The server is looked up by
 * ServerID to get its ServerKey. All AccessAddress rows for that key are then deleted, and each
 * non-blank path is inserted again, inside one transaction. A lookup that finds nothing returns a
 * failure before any transaction starts.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 绑定共享路径（双机热备的访问地址）
    /// </summary>
    public class BindLinkPathDAL : DALParent
    {
        /// <summary>
        /// 用 model.linkpath 中的非空地址替换服务器（model.serverid）的访问地址
        /// </summary>
        /// <param name="model">服务器ID与访问地址</param>
        /// <returns>返回执行结果，失败时提示在 Msg</returns>
        public IResultData BindLinkPath(LinkPath_Model model)
        {
            // This flag means rollback is called only after BeginTransaction has run. An exception
            // from the lookup therefore does not roll back a transaction that was never opened.
            bool inTransaction = false;
            try
            {
                this.Db.AddParameter("@serverid", model.serverid);
                // The ServerKey, not the ServerID, is the key of AccessAddress, so it is read
                // first and used for every statement below.
                object serverKey = this.Db.ExecuteScalerSQL("select top 1 ServerKey from ServersRegist where ServerID=@serverid");
                if (serverKey == null)
                {
                    return ZTInfoBinding.Failure("服务器" + model.serverid + "未注册");
                }

                this.Db.BeginTransaction();
                inTransaction = true;
                this.Db.AddParameter("@serverkey", serverKey);
                // The old addresses are deleted first so that the new list replaces them instead
                // of adding to them.
                this.Db.ExecuteNonQuerySQL("delete from AccessAddress where ServerKey=@serverkey");
                // A null linkpath array acts like an empty one. The delete still commits, and the
                // server is left with no addresses.
                foreach (string linkpath in model.linkpath ?? new string[0])
                {
                    if (string.IsNullOrWhiteSpace(linkpath))
                    {
                        continue;
                    }
                    // Each statement gets its parameters added just before it runs. That is why
                    // @serverkey is added again for every insert.
                    this.Db.AddParameter("@linkpath", linkpath);
                    this.Db.AddParameter("@serverkey", serverKey);
                    this.Db.ExecuteNonQuerySQL("insert into AccessAddress (LinkPath,ServerKey) values(@linkpath,@serverkey)");
                }
                this.Db.CommitTransaction();
                return ZTInfoBinding.Success();
            }
            catch (Exception ex)
            {
                if (inTransaction)
                {
                    this.Db.RollbackTransaction();
                }
                return ZTInfoBinding.Failure("共享路径绑定失败：" + ex.Message);
            }
        }
    }
}
