/*
 * Backs a page for changing an account's expiry warning dates. Initialize copies the request
 * parameters into Context for the view, and doModifyExWarnDate passes the submitted model straight
 * to AccountManageBLL.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.Interface.Model;

using Galbenia.Web.Ajax;

using D9.Model.D9Master;
using D9.Model;
using D9.BLL.Master;
using System.Configuration;

namespace D9.Master
{
    public class ModifyExWarnDate : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject obj = (HashObject)pageParams;
            // Missing string keys default to "0" and missing integer keys to 0.
            Context["usercode"] = obj.GetValue<string>("UserCode","0");
            Context["fullname"] = obj.GetValue<string>("FullName", "0");
            Context["dbname"] = obj.GetValue<string>("DbName", "0");
            Context["exwarndate"] = obj.GetValue<int>("ExWarnDate", 0);
            Context["cloudexwarndate"] = obj.GetValue<int>("CloudExWarnDate", 0);

            // True for a master session, or when the master user's YearsLimit exceeds 1; for
            // example, a non-master user with YearsLimit 1 gets false.
            Context["ShowCloudExWarnDate"] = MasterSessionManager.IsMaster || MasterSessionManager.GetMasterUser.YearsLimit > 1;//  是否显示云服务到期时间
   
        }
        /// <summary>
        /// 修改到期时间
        /// </summary>
        /// <returns>IResultData</returns>
        [WebMethod]
        public IResultData doModifyExWarnDate(D9AccountModel model)
        {
            IResultData result = new ResultData();
            AccountManageBLL bll = new AccountManageBLL();

            result = bll.doModifyExWarnDate(model, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
            return result;
        }



    }
}
