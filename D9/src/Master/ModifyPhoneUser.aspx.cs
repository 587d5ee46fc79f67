/*
 * Page that exposes the PhoneUser request parameter to the view as an integer in
 * Context["phoneuser"], defaulting to 0 when it is missing.
 */
using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.Interface.Model;

using Galbenia.Web.Ajax;

using D9.Model.D9Master;
using D9.Model;
using D9.BLL.Master;

namespace D9.Master
{
    public class ModifyPhoneUser : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject obj = (HashObject)pageParams;
       
            Context["phoneuser"] = obj.GetValue<int>("PhoneUser", 0);
     
        }
    }
}
