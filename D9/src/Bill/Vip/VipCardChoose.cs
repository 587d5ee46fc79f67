/*
 * Opens the VipCardChoose page with its page parameters exposed to the page as Context["obj"].
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.SysSet;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.SysSet;
using StructureMap;
using System.Web;

namespace D9.Bill.Vip
{
    public class VipCardChoose : Page
    {
        public override void Initialize()
        {

            // A missing pageParams is replaced by an empty hash, so obj is set to an object rather
            // than null.
            if (this.pageParams == null)
            {
                this.pageParams = new HashObject();
            }
            Context["obj"] = pageParams;
            base.Initialize();
        }
    }
}
