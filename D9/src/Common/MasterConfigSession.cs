/*
 * Builds the current account's master-side settings and reuses them. GetMasterConfig first asks
 * SessionManager for a cached model. Otherwise it combines the three cloud print appSettings, the
 * session's user name and the company name looked up in the master database. It stores the result
 * in the session when one exists.
 */
using System.Web;
using D9.BLL;
using Galbenia.Web.Script;

namespace D9.Common
{
    /// <summary>
    /// 当前会话的主库配置: read once per session and kept in it; outside a session it is read on
    /// every call.
    /// </summary>
    public static class MasterConfigSession
    {
        private const string SessionKey = "D9.MasterConfig";

        /// <summary>
        /// The company of the account database; the master keeps one customer row per database.
        /// </summary>
        private const string queryCompanySql = "SELECT TOP 1 CompanyName FROM dbo.Customer WHERE DBName = @DBName AND IsDelete = 0";

        public static MasterConfigModel GetMasterConfig()
        {
            HttpContext context = HttpContext.Current;
            MasterConfigModel model = SessionManager.GetSession<MasterConfigModel>(SessionKey);
            // A cached model is returned as is, so later changes to appSettings or the company
            // name are not seen until a new session.
            if (model != null)
            {
                return model;
            }
            model = new MasterConfigModel
            {
                CloudPrintURL = Galbenia.Configuration.AppSettings.GetString("CloudPrintURL"),
                CloudPrintPublicKey = Galbenia.Configuration.AppSettings.GetString("CloudPrintPublicKey"),
                CloudPrintSecretKey = Galbenia.Configuration.AppSettings.GetString("CloudPrintSecretKey"),
                UserName = SessionManager.UserName,
                CompanyName = QueryCompanyName(SessionManager.DBName)
            };
            // Without a request or session state nothing is stored, so each call queries the
            // master database again.
            if (context != null && context.Session != null)
            {
                context.Session[SessionKey] = model;
            }
            return model;
        }

        private static string QueryCompanyName(string dbName)
        {
            // With no account name, no connection is opened and the company name is empty.
            if (string.IsNullOrEmpty(dbName))
            {
                return string.Empty;
            }
            using (DbHelper db = new DbHelper(LoadDataAccess.D9MasterConnectionString))
            {
                db.AddParameter("@DBName", dbName);
                // TOP 1 takes the first matching row; with no non-deleted customer for the
                // database the row is null and the company name is empty.
                IHashObject row = db.SelectFirstRow(queryCompanySql);
                return row == null ? string.Empty : row.GetValue<string>("CompanyName", string.Empty);
            }
        }
    }
}
