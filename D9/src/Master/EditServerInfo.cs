/*
 * Edits a server record. Initialize gives the form its parameters and the RDS area list, and
 * doSaveServerInfo saves the submitted data. Both use the page's single ServerInfoBLL and the
 * master connection string.
 */
using Galbenia.Web.Script;
using D9.BLL.Master;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.Common;


namespace D9.Master
{
    public class EditServerInfo : Page
    {
        ServerInfoBLL bll = new ServerInfoBLL();
        public override void Initialize()
        {
            base.Initialize();
            var p = (pageParams as IHashObject);
            Context["obj"] = p;
          
            Context["RDSAreaList"] = bll.GetRDSAreaInfo(LoadDataAccess.D9MasterConnectionString);
        }

        [WebMethod]
        public IResultData doSaveServerInfo(IHashObject data)
        {
            return bll.doSaveServerInfo(LoadDataAccess.D9MasterConnectionString, data);
        }

    }
}
