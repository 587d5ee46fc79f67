/*
 * Initializes a ReportConfig with access to the current HttpSessionState.
 */
using System.Web.SessionState;

namespace Galbenia.Web.Script {
    public interface IReportConfigInit {
        void Init(HttpSessionState session, ReportConfig config);
    }
}
