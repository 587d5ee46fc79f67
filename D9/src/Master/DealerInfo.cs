/*
 * Shows and saves a dealer's contact details for an account. Initialize copies the account and
 * dealer fields from the page parameters into Context. doModifyDealerInfo passes the edited model
 * and the isasaveall flag straight to AccountManageBLL.
 */
using D9.BLL.Master;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Model;

namespace D9.Master
{
    public class DealerInfo : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var p = (pageParams as IHashObject);
            // The account fields default to "0" when absent, and the dealer contact fields default
            // to an empty string.
            Context["aid"] = p.GetValue<string>("AId", "0");
            Context["usercode"] = p.GetValue<string>("UserCode", "0");
            Context["fullname"] = p.GetValue<string>("FullName", "0");
            Context["dbname"] = p.GetValue<string>("DbName", "0");
            Context["DealerID"] = p.GetValue<string>("DealerID", "");
            Context["DealerPhoneNum"] = p.GetValue<string>("DealerPhoneNum", "");
            Context["DealerQQ"] =p.GetValue<string>("DealerQQ", "");
            // If the lookup returns null, the default counselor name is used instead, so Context
            // never gets null here.
            Context["CounselorName"] = p.GetValue<string>("CounselorName", "小管")==null? "小管": p.GetValue<string>("CounselorName", "小管");
            Context["DealerServiceTime"] =p.GetValue<string>("DealerServiceTime", "");
            Context["DealerWebsite"] = p.GetValue<string>("DealerWebsite", "");
        }

        [WebMethod]
        public IResultData doModifyDealerInfo(D9AccountModel model, int isasaveall)
        {
            IResultData _result = new ResultData();
            AccountManageBLL accbll = new AccountManageBLL();
            _result = accbll.doModifyDealerInfo(model, isasaveall);
            return _result;
        }
    }
}
