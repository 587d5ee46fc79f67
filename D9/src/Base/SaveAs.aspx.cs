/*
 * Login-only page whose single web method returns the production template logic's hasName answer
 * for a proposed template name.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo.ProductionTemplate;

namespace D9.Base
{
    [NeedLogin]
    public class SaveAs : Page 
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public bool hasName(string ModelName)
        {
            return new ProductionTemplateBLL().hasName(ModelName);
        }
    }
}
