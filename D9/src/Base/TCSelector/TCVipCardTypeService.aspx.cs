/*
 * Selection dialog for VIP card types. Initialize makes sure page parameters exist and publishes
 * the showSelect flag (default false) and the search text. It then loads the whole grid at once
 * through GetVipCardTypeData, which the client can also call as a web method.
 */
using System.Data;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.BaseInfo.TCSelector;
using D9.Model.BaseInfo;

namespace D9.Base.TCSelector
{
    [NeedLogin]
    public class TCVipCardType : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Initialize();
            Context["DefaultHeight"] = 300;
            Context["DefaultWidth"] = 350;

            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            bool showSelect = pageParams.GetValue<bool>("showSelect", false);
            Context["Search"] = pageParams.GetValue<string>("SearchStr", string.Empty);
            Context["showSelect"] = showSelect;
            Context["gridData"] = GetVipCardTypeData(pageParams);
        }

        [WebMethod]
        public DataTable GetVipCardTypeData(IHashObject param)
        {
            // The page parameters go unchanged to the business layer, which returns a plain
            // DataTable rather than a paged source.
            TCVipCardTypeBLL tcvipcardTypeBll = new TCVipCardTypeBLL();

            return tcvipcardTypeBll.GetVipCardTypeData(param);
        }
    }
}
