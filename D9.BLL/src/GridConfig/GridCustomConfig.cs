/*
 * Loads and saves one user's grid layout settings through GridCustomConfigDAL instead of the JSON
 * file store. The settings are kept per grid and per logged-in user. The session supplies the
 * connection string, the user ID and the database name.
 */
using Galbenia.Web.Script.UI;
using D9.DAL.GridConfig;
using D9.Model;

namespace D9.BLL.GridConfig
{
    public class GridCustomConfig : GridConfigJsonFileStore
    {
        public GridCustomConfig() : base(SessionManager.LoginUserKey) { }

        protected override string GetConfigKind()
        {
            return base.GetConfigKind();
        }

        public override GridConfigData LoadData(string gridId)
        {
            // The second DAL argument joins the grid ID, the user ID and the lower-cased database
            // name, so grid "list", user 7 and database "ABC" give "list_7_abc". SaveData builds
            // the same string.
            GridCustomConfigDAL dal = new GridCustomConfigDAL(SessionManager.ConnectionString, string.Format("{0}_{1}_{2}", gridId, SessionManager.UserID, SessionManager.DBName.ToLower()));
            return dal.LoadData(gridId, SessionManager.UserID);
        }

        public override void SaveData(string gridId, GridConfigData data)
        {
            GridCustomConfigDAL dal = new GridCustomConfigDAL(SessionManager.ConnectionString, string.Format("{0}_{1}_{2}", gridId, SessionManager.UserID, SessionManager.DBName.ToLower()));
            dal.SaveData(gridId, SessionManager.UserID, data);
        }
    }
}
