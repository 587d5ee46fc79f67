/*
 * Pages through member records with the UP_VS_VipChargeQuery procedure, filtered by date range,
 * card number and type, name, card holder, phone, department, clerk and creator. GetSysPlan
 * supplies the initial filter values, and DataSource reads the submitted values with matching
 * defaults. The page context and query hooks are left empty.
 */
using System;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL;
using D9.Model;
using Galbenia.Task;
using StructureMap;

namespace D9.Report.Vip
{
    [NeedLogin]
    public class VipChargeQuery : ReportParent
    {
        public override void InitializeContext()
        {
        }

        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            // AddDays(-Day + 1) steps back to the first of the month, e.g. on 15 April it
            // subtracts 14 days to give 1 April; the end is today at midnight.
            return new HashObject
            {
                {"BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)},
                {"BillEndDate", DateTime.Now.Date},

                {"VipCardMatch", 1},
                {"VipNameMatch", 0},
                {"CardHolderMatch", 0},
                {"TelMatch", 0},
            };
        }

        protected override int GetMenuId()
        {
            return 5008;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var queryResult = ObjectFactory.GetInstance<IResultData>();
                // Missing paging values give page 1 with 15 rows.
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                // Dates are read as strings, and their defaults are formatted yyyy-MM-dd from the
                // same first-of-month and today values as GetSysPlan.
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@VipCardMatch", re.GetValue<int>("VipCardMatch", 1));
                task.AddParameter("@VipCardNO", re.GetValue<string>("VipCardNO", ""));
                task.AddParameter("@VipCardTypeID", re.GetValue<string>("VipCardTypeID",""));
                task.AddParameter("@VipNameMatch", re.GetValue<int>("VipNameMatch", 0));
                task.AddParameter("@VipName", re.GetValue<string>("VipName", ""));
                task.AddParameter("@CardHolderMatch", re.GetValue<int>("CardHolderMatch", 0));
                task.AddParameter("@CardHolder", re.GetValue<string>("CardHolder", ""));
                task.AddParameter("@TelMatch", re.GetValue<int>("TelMatch", 0));
                task.AddParameter("@Tel", re.GetValue<string>("Tel", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                // The operator ID comes from the session rather than from re.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                queryResult.IsSuccess = true;
                queryResult.Data=  task.ExecuteProcedure("UP_VS_VipChargeQuery");
                return queryResult;
            });
        }
    }
}
