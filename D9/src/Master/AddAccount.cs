/*
 * Serves the page that creates a new account set. Initialize puts the server list, the master flag
 * and a proposed database name into the page context. The client then calls DataExists and
 * doCreateAccount as web methods. doCreateAccount finds the SysTools and Database folders beside
 * the site, fills server and dealer fields from the master session, hashes the password and hands
 * everything to CreateAccountBLL. Every IsMultiServer read parses the app setting with
 * Convert.ToInt32, so that setting must be present and numeric.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.D9Master;
using D9.BLL.Master;
using System.Net.Sockets;
using D9.SQLMapper;
using D9.BLL.Login;
using D9.BLL;
using D9.Model;
using D9.Common;
using Galbenia.Web;
using System.Data.ProviderBase;
using System.IO;
using D9.Interface.Model;
namespace D9.Master
{
    /// <summary>
    /// 新建账套
    /// </summary>
    public class AddAccount : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            ImportAccountBLL bll = new ImportAccountBLL();
            this.Context["serverList"] = bll.GetServiceInfo();
            // True only for a master session when IsMultiServer is 1; in single-server mode it is
            // false even for a master.
            this.Context["ismaster"] = (MasterSessionManager.IsMaster && Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1);
            this.AddClientContext("IsMultiServer", Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1, true);
            CreateAccountBLL comBll = new CreateAccountBLL();
            // Pads the serial to six characters by prefixing zeros and then cutting from the left,
            // keeping only the last six. Serial 42 gives "00000042", which loses two characters to
            // become "000042"; a seven-digit serial 1234567 would leave "234567".
            string dbnum = "000000" + comBll.GetSerialNumber("SerialNumber");
            dbnum = dbnum.Remove(0, dbnum.Length - 6);
            this.Context["dbname"] = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1 ? "FXYunD9" + dbnum : "";
        }
        [WebMethod]
        public IResultData doCreateAccount(D9AccountModel model)
        {
            CreateAccountBLL bll = new CreateAccountBLL();
            IResultData result = new ResultData();
            #region 注册界面的备份方式
            // Drops the last two backslash-separated pieces of the base directory to reach its
            // parent folder. For a base directory of C:\D9\Web\ the split gives four pieces, the
            // loop keeps "C:\" and "D9\", and SysTools resolves to C:\D9\SysTools.
            String strD9Database = System.AppDomain.CurrentDomain.BaseDirectory;
            String[] origituanpath = strD9Database.Split('\\');
            strD9Database = "";
            for (int i = 0; i < origituanpath.Length - 2; i++)
            {
                strD9Database += origituanpath[i] + "\\";
            }
            String sysToolsPath = strD9Database + "SysTools";
            String datebasepath = strD9Database + "Database";
            // Only SysTools is checked; if it is missing the call ends with ErrorCode -1 before
            // the model is touched.
            if (!System.IO.Directory.Exists(sysToolsPath))
            {
                result.Msg = string.Format("目录结构不完整，缺少 SysTools，备份文件路径：{0}\n\n 当前程序路径：{1}", sysToolsPath, System.AppDomain.CurrentDomain.BaseDirectory);
                result.ErrorCode = -1;
                return result;
            }
            #endregion
            //登录密码加密
            model.pwd = StringHelper.MD5Encoding(model.pwd);
            // Only a master session in multi-server mode may choose the target server; every other
            // caller is pinned to the signed-in user's server.
            if (!MasterSessionManager.IsMaster || Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 0)
            {
                model.ServerID = MasterSessionManager.GetMasterUser.ServerID;
            }
            // The dealer ID always comes from the session, whatever the client sent, while
            // DealerCode is taken from the session only when the client left it blank.
            model.DealerID = MasterSessionManager.GetMasterUser.DealerID;
            if (string.IsNullOrEmpty(model.DealerCode) || model.DealerCode == "")
            {
                model.DealerCode = MasterSessionManager.GetMasterUser.DealerCode;
            }

            result = bll.CreateAccount(model, datebasepath, sysToolsPath);

            // A non-negative ErrorCode from the BLL counts as success; on failure the BLL's
            // CustomData is shown in brackets after the account name.
            if (result.ErrorCode >= 0)
            {
                result.Msg = "账套 " + model.FullName + " 创建成功！";
            }
            else
            {
                result.Msg = "账套 " + model.FullName + " 创建失败！(" + result.CustomData + ")";
            }
            return result;
        }

        /// <summary>
        /// 数据库是否已存在
        /// </summary>
        /// <param name="dbname">数据库名称</param>
        /// <returns></returns>
        [WebMethod]
        public bool DataExists(string dbname)
        {
            CreateAccountBLL bll = new CreateAccountBLL();
            return bll.DataExists(dbname);
        }
    }
}
