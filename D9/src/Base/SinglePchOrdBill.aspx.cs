/*
 * Page that only runs the base initialization, and unlike its neighbours it carries no login
 * attribute.
 */
using Galbenia.Web.Ajax;

using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.BLL;
using D9.BLL.OSMgt;

namespace D9.Base
{
    public  class SinglePchOrdBill :Galbenia.Web.Script.Page  
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
