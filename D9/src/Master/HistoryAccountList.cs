/*
 * Lists and deletes historical account sets. The page puts a HisDataInfoAll pager over its
 * parameters into Context. The pager's DoQuery fetches rows through
 * AccountManageBLL.GetHisAccountInfo for the signed-in master's server key, and deletion hands the
 * model to DeleteHistoryAccount.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Common;
using D9.Interface.Model;
using D9.BLL.Master;
using D9.Model;

namespace D9.Master
{
    [MasterNeedLogin]
    public class HistoryAccountList : BaseMasterPage<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            string _ParamName = pageParams.GetValue<string>("paramname", string.Empty);
            Context["accountlist"] = new HisDataInfoAll(pageParams);  
        }

        [WebMethod]
        public IResultData doHistoryDeleteAccount(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            AccountManageBLL _AccBll = new AccountManageBLL();
            _result = _AccBll.DeleteHistoryAccount(model);
            return _result;
        }
    }

    /// <summary>
    /// Marked Serializable; it queries the master database using the page parameters given to its
    /// constructor.
    /// </summary>
    [Serializable]
    public class HisDataInfoAll : DbPagerDataSource
    {
        public HisDataInfoAll(IHashObject pageparams)
            : base(D9.Common.LoadDataAccess.D9MasterConnectionString)
        {
            queryParams = pageparams;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            string _ServerKey = MasterSessionManager.GetMasterServerKey;
            DataTable _dt = new DataTable();
            _dt.Columns.Add(new DataColumn("showVerificationCode", typeof(int)));
            D9AccountModel model = new D9AccountModel();
            // The server key is read from the session when the query runs, not when the pager is
            // built.
            return new AccountManageBLL().GetHisAccountInfo(_ServerKey, ConnectionString, queryParams);
        }
    }
}
