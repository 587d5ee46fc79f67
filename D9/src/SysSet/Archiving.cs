using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using System;

namespace D9.SysSet
{
    [NeedLogin]
    public class Archiving : Page
    {
        /// <summary>
        /// One BLL instance per page object serves both web methods.
        /// </summary>
        ArchivingBLL bll = new ArchivingBLL();
        public override void Initialize()
        {
            base.Initialize();
            // Each flag is true only when the stored setting equals 1; a missing setting defaults
            // to 0, so it becomes false.
            Context["AllotInspect"] = ConfigData.GeteValue<int>(ConfigKey.AllotInspect, 0, null) == 1;
            Context["AccountType"] = ConfigData.GeteValue<int>(ConfigKey.AccountType, 0, null) == 1;
            // The grid starts from a paged source over the archiving history.
            Context["details"] = new ADataSource();
        }

        [WebMethod]
        public IResultData SaveArchiving(IHashObject param)
        {
          
            // DateTime.Parse throws if DeadlineTime is missing or unparseable. Any time of day is
            // dropped: a deadline at 10:00 becomes that same day at 23:59:59, so bills from later
            // that day are included.
            DateTime time = DateTime.Parse(param["DeadlineTime"].ToString());
            string lastTime = time.ToString("yyyy-MM-dd") + " 23:59:59";
            //截止时间取当天最后时刻，防止截至当天的单据未闭账
            param["DeadlineTime"] = lastTime;
            // The operator is taken from the session, not from the client.
            param["OperationID"] = SessionManager.UserID;
            return bll.SaveArchiving(param);
        }
        [WebMethod]
        public IHashObject GetArchiving(int pageNo, int pageSize)
        {
            return bll.GetArchiving(pageNo, pageSize);
        }
        [global::System.Serializable]
        public class ADataSource : SqlPagerDataSource
        {
            public ADataSource() : base(SessionManager.ConnectionString) { }
            protected override void DoPrepare(DbHelper dbHelper, SqlPagerParams pagerParams)
            {
                dbHelper.AddParameter("@pageNo", queryParams.GetValue<int>("PageNo", 1));
                string select = "SELECT * FROM SS_Archiving ";               
                pagerParams.SelectClause = select;
                // The newest archiving runs come first, and ArchivingID is used as the paging key.
                pagerParams.OrderClause = "ORDER BY ArchivingID DESC";
                pagerParams.PrimaryField = "ArchivingID";


            }
        }
    }
}
