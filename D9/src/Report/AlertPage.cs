/*
 * Login-only page that, after base initialization, hands its incoming page parameters to the view
 * as the data source.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.DAL;
using D9.Model;
using System.Web;

namespace D9.Report
{
    [NeedLogin]
    public class AlertPage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["dataSource"] = pageParams;
        }

    }
}
