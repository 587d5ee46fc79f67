/*
 * Backs a return statistics report. GetSysPlan supplies the default filters. DataSource builds a
 * GridSpPagerSource with two callbacks, and both call UP_MF_ReturnStatistics with the same filter
 * parameters. The first passes @Type 1 with a sort field taken from OrderType and OrderSeq and
 * returns the page rows. The second passes @Type 3 with no sort field and copies six totals from
 * the first returned row. InitializeContext sets ShowDetail from the logged-in user id or a
 * permission check.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.Interface.Model;
using System.Data;
using D9.Model;
using StructureMap;

namespace D9.Report.Accounts
{
    public  class ReturnStatistics : ReportParent
    {
        /// <summary>
        /// 初始化默认值
        /// </summary>
        public override void InitializeContext()
        {
            // ShowDetail is true for user id 1, or for any user whom OperatorLimit.GetLimit grants
            // 1620610.
            Context["ShowDetail"] = (SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1620610));
        }

        /// <summary>
        /// 定制查询块
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            HashObject result = new HashObject();
            // Subtracting the day of the month and adding one gives the first of the month. For
            // example, on the 17th AddDays(-16) lands on the 1st.
            result["BillStartDate"] = DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1);
            result["BillEndDate"] = DateTime.Now.Date;
            result["CollectType"] = (int)CollectType.按客户汇总;
            // OrderType 1 selects UserCode from orderFieldsArray in DataSource. OrderSeq Asc adds
            // no DESC suffix.
            result["Layer"] = 6;
            result["OrderType"] = 1;
            result["OrderSeq"] = (int)OrderSeq.Asc;
            return result;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                #region 明细
                // Index 0 is empty, so OrderType 0 sends an empty sort field. Indexes 1 to 8 name
                // result columns. Any OrderType outside 0 to 8 makes the array lookup throw
                // IndexOutOfRangeException.
                string[] orderFieldsArray = { "", //0 空
                    "UserCode",
                    "FullName",
                    "Total",
                    "Privilege",
                    "CashTotal",
                    "BankTotal",
                    "AssureTotal",
                    "ReturnTotal"
                 };
                // Example: OrderType 4 with any OrderSeq other than Asc gives "Privilege DESC".
                // When OrderType is absent, the index comes from OrderType_charge.orderByItemCode.
                string column = orderFieldsArray[param.GetValue("OrderType", (int)OrderType_charge.orderByItemCode)] +
                    (param.GetValue("OrderSeq", (int)OrderSeq.Asc) == (int)OrderSeq.Asc ? "" : " DESC");

                IResultData result = ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                // This callback formats the default dates as yyyy-MM-dd. The totals callback uses
                // plain DateTime.ToString(), so when the dates are absent the two calls send
                // differently formatted strings.
                task.AddParameter("@BeginDate",param.GetValue("BillStartDate",DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                task.AddParameter("@BTypeTypeID", param.GetValue("BtypeTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                // CollectType and Layer default to 1 here, not to the values that GetSysPlan sets.
                task.AddParameter("@CollectType", param.GetValue("CollectType",1));
                task.AddParameter("@Layer", param.GetValue("Layer",1));
                task.AddParameter("@OrderField", column);
                task.AddParameter("@Type", 1);
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                task.AddParameter("@UserID", SessionManager.UserID);
                // The table from the @Type 1 call becomes the grid data without any further
                // processing.
                var dt = task.ExecuteProcedure("UP_MF_ReturnStatistics");
                result.Data = dt;
              
                return result;
            }, (param, task) =>
            {
                HashObject result = new HashObject();

                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                task.AddParameter("@BTypeTypeID", param.GetValue("BtypeTypeID", ""));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@CollectType", param.GetValue("CollectType", 1));
                task.AddParameter("@Layer", param.GetValue("Layer", 1));
                // Totals do not depend on ordering, so the sort field is empty and @Type 3 asks
                // the procedure for totals.
                task.AddParameter("@OrderField", "");
                task.AddParameter("@Type", 3);
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                task.AddParameter("@UserID", SessionManager.UserID);
                var dt = task.ExecuteProcedure("UP_MF_ReturnStatistics");
                // Only the first row is read, so the procedure must return at least one row; an
                // empty table makes Rows[0] throw.
                result["Total"] = dt.Rows[0]["Total"];
                result["Privilege"] = dt.Rows[0]["Privilege"];
                result["BankTotal"] = dt.Rows[0]["BankTotal"];
                result["CashTotal"] = dt.Rows[0]["CashTotal"];
                result["AssureTotal"] = dt.Rows[0]["AssureTotal"];
                result["ReturnTotal"] = dt.Rows[0]["ReturnTotal"];
                return result;
                #endregion
            }
          );
        }

        public override void InitializeQuery(Task task)
        {

        }

        /// <summary>
        /// 绑定功能菜单ID
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            return 3521;
        }
    }
}
