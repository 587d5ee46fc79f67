/*
 * Report page that sets Context Title from the ReportName query string, or 报表 when that is missing
 * or empty. It fills Context Params through the IReportInit in Settings.
 */
namespace Galbenia.Web.UI.Report
{
    using Galbenia.Web.Script;
    using System.Data.SqlClient;
    using System.Web;

    public class Report : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string s = Request.QueryString["ReportName"];
            Context["Title"] = string.IsNullOrEmpty(s) ? "报表" : s;

            ReportParams p = null;
            IReportInit init = Settings.ReportInit;
            if (init != null)
            {
                p = new ReportParams();
                init.SetReportParams(p);
            }
            // Params is assigned in both cases and holds null when Settings has no report
            // initializer.
            Context["Params"] = p;
        }
    }
}
