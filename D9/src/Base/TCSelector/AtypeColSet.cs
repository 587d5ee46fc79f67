/*
 * Loads two account type lists from AtypeColSetBLL into the page context when the page starts. The
 * same two lists are also exposed as web methods, so the client can fetch them again.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Validation;
using D9.DAL;
using Galbenia.Task;
using System.Data;
using D9.BLL.BaseInfo.TCSelector;
using System.Web;


namespace D9.Base.TCSelector
{
    [global::Galbenia.Web.Script.NeedLogin]
    public class AtypeColSet : global::Galbenia.Web.Script.Page
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["InAtypeList"] = InAtypeList();
            Context["OutAtypeList"] = OutAtypeList();
        }


        [WebMethodAttribute]
        public DataTable InAtypeList()
        {
            return new AtypeColSetBLL().InAtypeList();
        }

        [WebMethodAttribute]
        public DataTable OutAtypeList()
        {
            return new AtypeColSetBLL().OutAtypeList();
        }


    }
}
