/*
 * Shows the opening stock grid and sets the client flags for editing, serial-number import and
 * version category. Serial import needs everything editing needs, plus the ShowSerialInfo setting.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galbenia.Web.Script;
using D9.BLL.OpeningData;
using D9.BLL.Login;
using D9.Interface.BLL;
using D9.Model.OpeningData;
using D9.BLL.SysSet;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.Base;
using D9.BLL;
using D9.Model;

namespace D9.OpeningData
{
    public class OpeningStock : D9.Base.BasePageParent
    {
        private D9.Interface.BLL.IOpeningData<OpeningStockModel> openingStock = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningStockModel>(OpeningDataType.Stock);
        public override void Initialize()
        {
            base.Initialize();

            IHashObject obj = new HashObject();
            // The grid starts with an empty WhsID in both the filter and the Context.
            obj["WhsID"] = "";
            Context["WhsID"] = "";
            Context["gridDataSource"] = openingStock.PageDataSource(obj);

            bool IsOpenAccount = openingStock.IsOpenAccount();
            // Edit rights come from user id 1 or operator limit 1130310, the same limit
            // OpeningStockEdit checks.
            bool HasOption = D9.BLL.SessionManager.GetLoginUser().UserId == 1 ||  OperatorLimit.GetLimit(1130310);
          
            Context["doModifyVisible"] = !IsOpenAccount && HasOption;

            Context["SerialImport"] = !IsOpenAccount && HasOption && D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.ShowSerialInfo);
            //判断当前版本是否是基本版
            D9.Model.D9ZTInfoModel ztInfo = D9.BLL.LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // True when VersionCategory parses to a number above 1; int.Parse throws if the value
            // is not numeric.
            Context["IsBaseVersion"] = int.Parse(ztInfo.VersionCategory) > 1 ? true : false;

        }

        protected override int GetMenuId()
        {
            return 2517;
        }

        [WebMethod]
        public bool IsOpen()
        {
            // Lets the client re-check the open-account state without reloading the page.
            return openingStock.IsOpenAccount();
        }
    }

}
