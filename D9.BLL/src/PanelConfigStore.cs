/*
 * Stores panel layout settings per element, user and database through PanelConfigDAL. The
 * constructor arguments are not used, and both methods read the user and database from
 * SessionManager.
 */
using D9.DAL.GridConfig;

namespace D9.BLL
{
    public class PanelConfigStore : Galbenia.Web.Script.UI.IUIConfigStoreProvider
    {
        public PanelConfigStore(string ProfileKeySessionVarName, string LoginUserKey)
        {
        }
        #region IUIConfigStoreProvider 成员

        public object LoadData(string elementId)
        {
            // The DAL key joins the element id, user id and lowercased database name, e.g. element
            // grid1, user 7 and database Shop give "grid1_7_shop".
            var resultData = new PanelConfigDAL(SessionManager.ConnectionString, string.Format("{0}_{1}_{2}", elementId, SessionManager.UserID, SessionManager.DBName.ToLower()))
                                .LoadData(elementId, SessionManager.UserID);

            // Data without a "design" entry is treated as no saved layout and replaced by an empty
            // object.
            if (resultData["design"] != null)
            {
                return resultData;
            }
            else
            {
                return new object();
            }
        }

        public void SaveData(string elementId, object data)
        {
            DAL.GridConfig.PanelConfigDAL configDAL = new DAL.GridConfig.PanelConfigDAL(SessionManager.ConnectionString, string.Format("{0}_{1}_{2}", elementId, SessionManager.UserID, SessionManager.DBName.ToLower()));
            configDAL.SaveData(elementId, SessionManager.UserID, data);
        }

        #endregion
    }
}
