/*
 * Lists the Arap opening data in a grid and decides whether the page allows edits. Editing needs
 * the account not yet opened, plus either user id 1 or operator limit 1130410.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.BLL.OpeningData;
using D9.Interface.Model;
using D9.Model.OpeningData;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using D9.Base;


namespace D9.OpeningData
{
    public class OpeningArap : BasePageParent
    {
        private D9.Interface.BLL.IOpeningData<OpeningArapModel> openingArap = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningArapModel>(OpeningDataType.Arap);

        public override void Initialize()
        {
            base.Initialize();
           
            // A null filter is passed, so the grid source is built without query parameters.
            Context["gridDataSource"] = openingArap.PageDataSource<IHashObject>(null);

            bool IsOpenAccount = openingArap.IsOpenAccount();
            bool HasOption = D9.BLL.SessionManager.GetLoginUser().UserId == 1 ||  OperatorLimit.GetLimit(1130410);

            // Once the account is open, editing is disabled even for user id 1.
            Context["CanModify"] = !IsOpenAccount && HasOption;
        }

        protected override int GetMenuId()
        {
            return 2518;
        }



        /// <summary>
        /// Lets the client re-check whether the account has been opened after the page has loaded.
        /// </summary>
        [WebMethod]
        public bool IsOpen()
        {
            return openingArap.IsOpenAccount();
        }
    }
}
