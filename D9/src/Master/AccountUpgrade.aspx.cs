/*
 * Serves the account-set upgrade page. Initialize exposes the incoming page parameters to the view
 * as Context["obj"]. The doAccountUpgrade web method validates the request and hands it to
 * CreateAccountBLL.AccountUpgrade, returning that business-layer result unchanged once validation
 * passes.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.BLL.Master;
using D9.Model.D9Master;
using Galbenia.Web.Ajax;
using D9.Model;
using System.Configuration;

namespace D9.Master
{
    public class AccountUpgrade : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject obj = (HashObject)pageParams;
            Context["obj"] = obj;

        }


        /// <summary>
        /// 账套升级
        /// </summary>
        /// <returns>IResultData</returns>
        [WebMethod]
        public IResultData doAccountUpgrade(IHashObject param)
        {
            IResultData result = new ResultData();

            int serverID = param.GetValue<int>("ServerID", 0);
            string dbName = param.GetValue<string>("DbName", "");
            int upgradeServerID = param.GetValue<int>("UpgradeServerID", 0);
            string upgradeVersion = param.GetValue<string>("UpgradeVersion", "");


            // Checks run in a fixed order and stop at the first failure, returning ErrorCode -1
            // with a message. Since 0 and an empty string are the GetValue defaults for a missing
            // key, an absent key fails here as well.
            if (serverID == 0)
            {
                result.ErrorCode = -1;
                result.Msg = "未获取到账套对应服务器ID，请检查！";
                return result;
            }

            if (string.IsNullOrEmpty(dbName))
            {
                result.ErrorCode = -1;
                result.Msg = "未获取到账套对应数据库名称，请检查！";
                return result;
            }

            if (upgradeServerID == 0)
            {
                result.ErrorCode = -1;
                result.Msg = "未获取到账套升级目标服务器信息，请检查！";
                return result;
            }
            if (string.IsNullOrEmpty(upgradeVersion))
            {
                result.ErrorCode = -1;
                result.Msg = "未获取到账套升级目标版本信息，请检查！";
                return result;
            }

            // Arguments are passed in a different order from how they were read, with target
            // server and version before the database name. IsMultiServer must exist in appSettings
            // and parse as an integer, otherwise ToString or Convert throws.
            result = new CreateAccountBLL().AccountUpgrade(serverID, upgradeServerID,upgradeVersion,dbName, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
            return result;
        }



    }
}
