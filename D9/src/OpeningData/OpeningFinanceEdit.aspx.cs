/*
 * Edits one finance opening record, picking the permission limit and title from the Type page
 * parameter, and saves through Modify.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.BLL.OpeningData;
using D9.Model.OpeningData;
using D9.BLL.Login;
using D9.BLL;
using Galbenia.Web.Ajax;
using D9.Interface.Model;

namespace D9.OpeningData
{
    [NeedLogin]
    public class OpeningFinanceEdit :Galbenia.Web.Script.Page
    {
        private D9.Interface.BLL.IOpeningData<OpeningFinanceModel> openingFinance = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningFinanceModel>(OpeningDataType.Finance);
        public override void Initialize()
        {
            base.Initialize();

           // Type 1 selects the cash/bank limit and title; any other value, including a missing
           // one that converts to 0, selects income/expense.
           int type= Convert.ToInt32(pageParams["Type"] );
            // FinanceNO must be present, because ToString is called on it before it is trimmed.
            pageParams["FinanceNO"] = pageParams["FinanceNO"].ToString().Trim();
            Context["obj"] = pageParams;
            bool IsOpenAccount = openingFinance.IsOpenAccount();
            int limit = type == 1 ? 1130510 :1131710;//期初现金银行1130510   期初收入支出1131710
            bool tmplimit = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(limit);
            Context["Title"] = type == 1 ? "期初现金银行":"期初收入支出";
            Context["CanModify"] = !IsOpenAccount && tmplimit;
        }

        [WebMethod]
        public IResultData Save(OpeningFinanceModel model)
        {
            // Builds its own Finance opening-data instance for the save and returns Modify's
            // result.
            return D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningFinanceModel>(OpeningDataType.Finance).Modify(model);
        }

    
    }
}
