/*
 * Password change page. Initialize copies display flags from the page parameters into Context,
 * ModifyPWD passes the submitted fields to the IOperator service, and LoginCancel ends the
 * session.
 */
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using StructureMap;
using D9.Interface.BLL;

namespace D9.SysSet
{
    [NeedLogin]
    public class ModifyPassWord : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Title"] = pageParams["Title"];
            bool isModify = false;
            if (pageParams.ContainsKey("Type"))
            {
                // Flag is true only for the exact value "Modify"; an absent or different Type
                // gives false.
                isModify = pageParams["Type"].ToString() == "Modify";
            }  
            Context["Flag"] = isModify;

            bool isMain = true;
            if (pageParams.ContainsKey("IsMain"))
            {
                isMain = System.Convert.ToBoolean(pageParams["IsMain"]);
            }                                
            // adminTip needs both Flag and IsMain, and IsMain defaults to true, so Type=Modify
            // with no IsMain gives true, while IsMain "false" gives false.
            Context["adminTip"] = System.Convert.ToBoolean(Context["Flag"]) & isMain;
            Context["ElyID"] = pageParams["ElyID"];
            // Only the presence of FromLogin matters; its value is ignored.
            Context["FromLogin"] = pageParams.ContainsKey("FromLogin");
        }

        [WebMethod]
        public IResultData ModifyPWD(IHashObject data)
        {
            var opera = ObjectFactory.GetInstance<IOperator>();
            return opera.ModifyPassWord(data);
        }
        
        [WebMethod]
        public void LoginCancel()
        {
            Session.Abandon();
            Session.Clear();
        }
    }
}
