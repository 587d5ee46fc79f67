/*
 * Registers or refreshes a server in ServersRegist using one SQL batch. If a row with this
 * ServerKey exists, its other fields are updated; otherwise a new row is inserted. The result
 * reports success when the batch affects a row, and an exception is returned as a failure with its
 * message.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 服务器注册
    /// </summary>
    public class ServerRegisterDAL : DALParent
    {
        /// <summary>
        /// 登记服务器（按 ServerKey）：已登记的更新，未登记的新增
        /// </summary>
        /// <param name="model">服务器信息</param>
        /// <returns>返回执行结果，失败时提示在 CustomData</returns>
        public IResultData SaveData(ServerRegisterModel model)
        {
            try
            {
                // ServerKey is the match key, so re-registering with a new ServerID updates the
                // same row. A new ServerKey gives a second row.
                string sql = @"if exists(select 1 from ServersRegist where ServerKey=@ServerKey)
                                    update ServersRegist set ServerID=@ServerID,DoMainName=@DoMainName,AppID=@AppID,Lasttime=@Lasttime,
                                        encrykey=@encrykey,linsencekey=@linsencekey,version=@version where ServerKey=@ServerKey
                                else
                                    insert into ServersRegist (ServerID,DoMainName,AppID,ServerKey,Lasttime,encrykey,linsencekey,version)
                                    values (@ServerID,@DoMainName,@AppID,@ServerKey,@Lasttime,@encrykey,@linsencekey,@version)";
                this.Db.AddParameter("@ServerID", model.ServerID);
                // A null domain name is stored as an empty string. The other fields are passed as
                // they are.
                this.Db.AddParameter("@DoMainName", model.DoMainName ?? string.Empty);
                this.Db.AddParameter("@AppID", model.AppID);
                this.Db.AddParameter("@ServerKey", model.ServerKey);
                this.Db.AddParameter("@Lasttime", model.Lasttime);
                this.Db.AddParameter("@encrykey", model.encrykey);
                this.Db.AddParameter("@linsencekey", model.linsencekey);
                this.Db.AddParameter("@version", model.version);
                // Either branch affects exactly one row when it succeeds, so a count above zero
                // covers both the update and the insert.
                if (this.Db.ExecuteNonQuerySQL(sql) > 0)
                {
                    return ZTInfoBinding.Success();
                }
                return ZTInfoBinding.Failure("服务器注册失败");
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("服务器注册失败：" + ex.Message);
            }
        }
    }
}
