/*
 * Page listing payment or receipt records. GetInfo picks the privilege ID from isPay, resolves the
 * view permission, and loads the grid through OtherMoneyBillPostBLL using pageParams with JurID
 * added. GetBillLimit repeats the same permission check for client calls.
 */
using Galbenia.Web.Script;
using D9.Common;
using Galbenia.Task;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using D9.BLL.Bill.Accounts;
using D9.Interface.Model;

namespace D9.Bill
{
    [NeedLogin()]
    public class PayRecList :Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            GetInfo();
            
        }

        private void GetInfo()
        {
            // An isPay text of "1" gives 1610010, and any other value gives 1610110.
            int jurID = pageParams["isPay"].ToString()=="1"?1610010:1610110;
            // JurID is stored in pageParams before that object is passed to QueryPayRecList below.
            pageParams["JurID"] = jurID;
            // The title prefix is set only when IsHasPrivilege is present and equals "1".
            this.Context["pTitle"] = pageParams.ContainsKey("IsHasPrivilege") && pageParams["IsHasPrivilege"].ToString() == "1" ? "优惠后" : string.Empty;
            this.Context["info"]= pageParams;  
            // 获取单据权限
            IHashObject limitObj = new HashObject();
            // User ID 1 skips the privilege lookup and always gets view rights.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                this.Context["BillView"] = true;
            }
            else
            {
                this.Context["BillView"] = OperatorLimit.GetLimit(jurID);
            }
            limitObj["BillView"]=this.Context["BillView"];
            this.Context["Limits"] = limitObj; 
            this.Context["gridDataSource"] = new OtherMoneyBillPostBLL().QueryPayRecList(pageParams).Data;

        }

        [Galbenia.Web.Ajax.WebMethod]
        public bool GetBillLimit(int jurID)
        { 
            bool hasLimit=false;
            // 获取单据权限
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                hasLimit = true;
            }
            else
            {
                hasLimit = OperatorLimit.GetLimit(jurID);
            }
            return hasLimit;
        }
    }
}
