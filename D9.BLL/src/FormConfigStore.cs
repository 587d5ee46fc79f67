/*
 * Implements the UI config store without storing anything: the constructor ignores its key,
 * LoadData returns a new empty object for any element, and SaveData discards the data.
 */
namespace D9.BLL
{
    public class FormConfigStore : Galbenia.Web.Script.UI.IUIConfigStoreProvider
    {

        public FormConfigStore(string LoginUserKey)
        {
            
        }

        #region IUIConfigStoreProvider 成员
        public object LoadData(string elementId)
        {
            var resultData =new object();
           

            return resultData;
        }

        public void SaveData(string elementId, object data)
        {
           
        }

        #endregion
    }
}
