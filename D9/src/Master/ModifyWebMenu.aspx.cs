/*
 * Lets an account's web menu be edited. Initialize loads the menu tree for the ServerID and DbName
 * in the request and puts the result's CustomData in Context["dataTableTree"]. ModifyWebMenuData
 * and ModifyMenuCaption each forward the account model plus menu details to AccountManageBLL and
 * return its result, passing the IsMultiServer app setting as an integer flag.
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
    public class ModifyWebMenu : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject obj = (HashObject)pageParams;
            D9AccountModel param = new D9AccountModel();
            param.ServerID = obj.GetValue<int>("ServerID", 0);
            // DbName defaults to the string "0" rather than an empty string when absent.
            param.DbName = obj.GetValue<string>("DbName", "0");
            AccountManageBLL bll = new AccountManageBLL();
            Context["dataTableTree"] = bll.GetWebMenuData(param, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString())).CustomData;
        }

        [WebMethod]
        public IResultData ModifyWebMenuData(D9AccountModel model,string menuIds)
        {
            IResultData result = new ResultData();
            if (String.IsNullOrEmpty(menuIds))
            {
                result.ErrorCode = 0;
                result.Msg = "操作成功";
            }
            AccountManageBLL bll = new AccountManageBLL();
            // The menu IDs travel as a single string, in whatever format the business layer
            // expects.
            return bll.ModifyWebMenuData(model, menuIds, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
        }
        [WebMethod]
        public IResultData ModifyMenuCaption(D9AccountModel model, HashObject menuInfo)
        {
            IResultData result = new ResultData();

            string menuId = menuInfo.GetValue<string>("MenuId", "");
            if (String.IsNullOrEmpty(menuId))
            {
                result.ErrorCode = 0;
                result.Msg = "操作成功";
            }
            // Caption defaults to an empty string when absent and is passed on unchanged.
            string caption = menuInfo.GetValue<string>("Caption", "");
            AccountManageBLL bll = new AccountManageBLL();
            return bll.ModifyMenuCaption(model, menuId, caption, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
        }
    }
}
