/*
 * Page with no behavior of its own; its Initialize override only calls the base version.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.DAL;
using D9.Model;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using StructureMap;

namespace D9.Report
{
    public class InputPlanName : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
