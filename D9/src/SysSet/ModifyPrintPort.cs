/*
 * Defines a page whose server side only runs the base Page initialization. It adds no context
 * values and no web methods, and unlike the Skin3 pages it has no login attribute.
 */
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.BLL;
using D9.Model;
using D9.Common;
using System.Transactions;
using Newtonsoft.Json.Linq;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace D9.SysSet
{
    public class ModifyPrintPort : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
