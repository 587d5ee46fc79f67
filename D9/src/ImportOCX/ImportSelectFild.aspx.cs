/*
 * Page with no behaviour of its own; Initialize only runs the base Page initialization.
 */
using D9.BLL;
using D9.Common;
using D9.Model;
using Galbenia.Web.Script;

using D9.ImportOCX.ExcelService;
using D9.ImportOCX.Model;
using D9.Model.BaseInfo;


using Galbenia.Web.Ajax;


namespace D9.ImportOCX
{
    public class ImportSelectFild : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
