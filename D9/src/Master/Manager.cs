/*
 * Builds the master console's main shell. Initialize supplies the change-password flag, the
 * signed-in user's display name and ID, and the logo address, and LoginOut ends the master
 * session.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using D9.Interface.Model;

namespace D9.Master
{
    [MasterNeedLogin]
    public class Manager : BaseMasterPage
    {
        public override void Initialize()
        {
            base.Initialize();
           
            Context["ChangePwd"] = MasterSessionManager.GetMasterChangePwd();
            string username = string.IsNullOrEmpty(MasterSessionManager.GetMasterName) ? "" : MasterSessionManager.GetMasterName;
            // The name master, in any letter case, is shown as the super administrator title; a
            // null name becomes empty first.
            Context["LoginUserName"] = username.ToLower().Equals("master") ? "超级管理员" : username;
            Context["LoginUserID"] = MasterSessionManager.GetMasterID;

            string url = Request.Url.ToString();
            // Swaps the page path in the request URL for the logo path; the replacement is
            // case-sensitive.
            Context["ImagePath"] = url.Replace("Master/Manager.gspx", "images/Logonobg.png");
        }

        [WebMethod]
        public bool LoginOut()
        {
            MasterSessionManager.LoginOut();
            return true;
        }
    }
}
