/*
 * Exposes month-balance operations to a logged-in user as web methods, each handing its arguments
 * straight to one MonthBalanceBLL held by the page. Initialize stores the form data in Context as
 * "mbInfo".
 */
using System.Data.SqlClient;
using StructureMap;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.DAL;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.BLL.SysSet;


namespace D9.SysSet
{
    [NeedLogin]
    public class MonthBalance : Page
    {
        public override void Initialize()        {
            base.Initialize();

            Context["mbInfo"] = GetFormData();
        }

        [WebMethod]
        public IHashObject GetFormData()
        {
            return bll.MonthBalanceData();
        }

        [WebMethod]
        public IResultData SatrtMB(IHashObject param)
        {
            return bll.StartMB(param);
        }

        /// <summary>
        /// 反消账
        /// </summary>
        [WebMethod]
        public IResultData DeleteMB(IHashObject param)
        {
            return bll.DeleteMB(param);
        }

        [NeedSyncProxy]
        [WebMethod]
        public bool CheckExistDraft(string startDate, string endDate)
        {
            return bll.CheckExistDraft(startDate,endDate);
        }




        /// <summary>
        /// Field initializers run during construction, so this exists before Initialize calls
        /// GetFormData.
        /// </summary>
        MonthBalanceBLL bll = new MonthBalanceBLL();
    }
}
