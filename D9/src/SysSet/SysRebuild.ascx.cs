/*
 * Small page whose Rebuild web method resolves an ISysRebuild service from StructureMap and
 * returns that service's result for the posted parameters unchanged; Initialize adds nothing
 * beyond the base page.
 */
using System.Data.SqlClient;
using System.Web.Security;
using System.Drawing.Imaging;
using System.Net.Sockets;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;

using StructureMap;

using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.BLL;
using D9.Interface.BLL;

namespace D9.SysSet
{
    [NeedLogin]
    public class SysRebuild : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public IResultData Rebuild(IHashObject hashObj)
        {
            var ret = ObjectFactory.GetInstance<ISysRebuild>();

            return ret.Rebuild(hashObj);
        }
    }
}
