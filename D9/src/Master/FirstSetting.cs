/*
 * Creates the first super operator of the master console. Initialize pre-fills the user name
 * master. SaveInfo inserts the chosen name and encoded password in a transaction on the master
 * database, but only while no administrator with a password exists.
 */
using System;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model.D9Master;
using Galbenia.Web.Ajax;
using System.Data.SqlClient;
using D9.Common;
using D9.SQLMapper;
using D9.Model;
using D9.BLL.Master;
using System.Data;
using Dapper;
using StructureMap;

namespace D9.Master
{
    public class FirstSetting : Page
    {
        /// <summary>
        /// Computed from the current HTTP context when the page object is built, so it needs a live
        /// request.
        /// </summary>
        private string domain = MyHttpUtils.GetDomonUrl(System.Web.HttpContext.Current);

        public override void  Initialize()
        {
            base.Initialize();

            IHashObject _Data = new HashObject();
            _Data["MasterUser"] = "master";
         
            Context["Data"] = _Data;
   
        }
        [WebMethod]
        public IResultInfo SaveInfo(IHashObject obj)
        {
            var masteruser = obj.GetValue<string>("MasterUser");
            var masterpwd = obj.GetValue<string>("MasterPwd");
            IResultInfo result = ObjectFactory.GetInstance<IResultInfo>();
            // Once an administrator with a password exists, the call returns -1 and writes
            // nothing, so this setup can succeed only once.
            if (!IsFirstLogin())
            {
                result.Code = -1;
                result.Msg = string.Format("当前运维平台操作员添加失败，错误原因：已存在超级操作员");
                return result;
            }
            ServersRegist _sr = new ServersRegist();
            _sr.AppID = string.Empty;
            _sr.DoMainName = domain;
            _sr.Lasttime = DateTime.Now;
            _sr.Version = D9Version.InternalVersion;

            MasterUserModel _master = new MasterUserModel();
            _master.AppID = string.Empty;
            _master.Password = StringHelper.MD5Encoding(masterpwd);
            _master.UserName = masteruser;
            using (IDbConnection connMaster = DbCreateHelper.CreateD9MasterConnection())
            {
                // Opened here if needed, because BeginTransaction requires an open connection.
                if (connMaster.State != System.Data.ConnectionState.Open)
                    connMaster.Open();
                IDbTransaction tran = connMaster.BeginTransaction();
                try
                {
                    new MasterUserMapper(connMaster).InstaData(_master, tran);
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result.Code = -1;
                    result.Msg = string.Format("当前运维平台操作员添加失败，错误原因：{0}", ex.Message);
                    return result;
                }
            }
            return result;
        }

        private bool IsFirstLogin()
        {
            AdminLoginModel admin = new AdminLoginBLL().GetAdmin();     //超级管理员账号
            if (admin == null || string.IsNullOrEmpty(admin.PassWord))
            {
                return true;
            }
            return false;
        }
    
    }
}
