/*
 * Page that passes its incoming parameters to the view as obj, together with the PriceDit and
 * TotalDit values of the session's NewD9Settings.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.Common;

namespace D9.Bill
{
    [NeedLogin()]
    public class InputCostPrice : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // The settings are read from the session on each Initialize.
            NewD9Settings Settings = D9DitSettingsSession.GetDitSessionValue();

            IHashObject ob = new HashObject();
            base.Context["obj"] = pageParams;
            base.Context["PriceDit"] = Settings.PriceDit;
            base.Context["TotalDit"] = Settings.TotalDit;
        }
    }
}
