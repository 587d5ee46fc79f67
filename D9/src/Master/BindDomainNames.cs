/*
 * Shows and saves the domain names bound to the signed-in master's server key. Initialize puts the
 * current request host and up to four stored names into Context. DoBind saves the submitted names
 * under the session's key.
 */
using D9.BLL.Master;
using Galbenia.Web.Script;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.Model.D9Master;

namespace D9.Master
{
    [MasterNeedLogin]
    public class BindDomainNames : BaseMasterPage
    {
        private BindDomainNamesBLL bll = new BindDomainNamesBLL();
        public override void Initialize()
        {
            base.Initialize();

            string parentdomain = System.Web.HttpContext.Current.Request.Url.Host;
            DomainNameModel domain = bll.GetDomainName(MasterSessionManager.GetMasterServerKey ?? string.Empty);
            Context["domainname"] = parentdomain;
            Context["domainname1"] = domain.domainname1;
            Context["domainname2"] = domain.domainname2;
            Context["domainname3"] = domain.domainname3;
            Context["domainname4"] = domain.domainname4;


        }

        [WebMethod]
        public IResultData DoBind(DomainNameModel domainnames)
        {
            IResultData idata = new ResultData();

            // The key always comes from the session and overwrites whatever the client sent; a
            // missing key becomes an empty string.
            domainnames.serverkey = MasterSessionManager.GetMasterServerKey ?? string.Empty;

            return bll.DoBind(domainnames);
        }
    }
}
