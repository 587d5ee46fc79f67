/*
 * Lists finance opening data for two menus served by this one class. The MenuID page parameter
 * picks the menu: 2519 selects Type 1, limit 1130510 and the cash/bank title, and any other id
 * selects Type 0, limit 1131710 and the income/expense title.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.BLL.OpeningData;
using D9.Model.OpeningData;
using D9.Base;

namespace D9.OpeningData
{
    public class OpeningFinance : BasePageParent
    {
        /// <summary>
        /// Holds the MenuID page parameter; a missing parameter converts to 0 and therefore takes
        /// the non-2519 branch.
        /// </summary>
        private int MenuId;

        private D9.Interface.BLL.IOpeningData<OpeningFinanceModel> openingFinance = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningFinanceModel>(OpeningDataType.Finance);

        public override void Initialize()
        {
            // Set before base.Initialize, which reads the menu's limits through GetMenuId.
            MenuId = Convert.ToInt32(pageParams["MenuID"]);
            base.Initialize();

            // Unlike the Arap page, the page parameters are passed through as the grid filter.
            Context["gridDataSource"] = openingFinance.PageDataSource<IHashObject>(pageParams);

            bool IsOpenAccount = openingFinance.IsOpenAccount();
            int limit = MenuId == 2519 ? 1130510 : 1131710;//期初现金银行1130510   期初收入支出1131710
            bool HasOption = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(limit);

            Context["CanModify"] = !IsOpenAccount && HasOption;
            // Type 1 and 0 match the values OpeningFinanceEdit maps back to the same limit and
            // title.
            Context["Type"] = MenuId == 2519 ? 1 : 0;
            Context["Title"] = MenuId == 2519 ? "期初现金银行" : "期初收入支出";
        }

        protected override int GetMenuId()
        {
            return MenuId;
        }

        [WebMethod]
        public bool IsOpen()
        {
            return openingFinance.IsOpenAccount();
        }
    }
}
