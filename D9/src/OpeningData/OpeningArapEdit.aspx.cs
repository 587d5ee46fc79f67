/*
 * Edits a single Arap opening record, applying the same edit rule as the list page, and saves it
 * through the opening-data instance's Modify.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.OpeningData;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.OpeningData;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace D9.OpeningData
{
    [NeedLogin]
    public class OpeningArapEdit : Galbenia.Web.Script.Page
    {
        private D9.Interface.BLL.IOpeningData<OpeningArapModel> arap = D9.BLL.OpeningData.OpeningManager.CreateInstall<OpeningArapModel>(OpeningDataType.Arap);
        public override void Initialize()
        {
            base.Initialize();
            // The incoming page parameters are handed to the client unchanged as the record being
            // edited.
            Context["obj"] = pageParams;
            bool IsOpenAccount = arap.IsOpenAccount();
            bool HasOption = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1130410);

            Context["CanModify"] = !IsOpenAccount && HasOption;
        }

        [WebMethod]
        public D9.Interface.Model.IResultData Save(OpeningArapModel model)
        {
            // Returns whatever result Modify produces, so the client sees its success flag and
            // messages directly.
            return arap.Modify(model);

        }
    }
}
