/*
 * Pages a report by columns as well as by rows. DoQuery runs UP_MF_MoneyDistributedQuery with a
 * column page index and size, and the procedure returns the total column count through
 * @ColumnCount. SetQueryParams sets the column paging before a query. DoQuery must fill dt before
 * ExpandColumn reads its column names. When built with firstEx true, the first DoQuery returns an
 * empty table without touching the database. The column count also serves as the item count and as
 * the _customCount summary item.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Web;
using System.Data;
using D9.Common;
using D9.BLL.Login;
using D9.BLL;

namespace D9.Report.Accounts
{
    [Serializable]
    public class ColumnExpandPagerPagerQueryPager : DbPagerDataSource, IPagerDataColumnExpand
    {
        /// <summary>
        /// Column paging state: index 1 and size 10 until SetQueryParams changes them.
        /// </summary>
        private int columnPageIndex = 1;
        private int columnPageSize = 10;
        private int ItemCount;
        private bool _firstEx = false;
        /// <summary>
        /// Keeps the last result so that ExpandColumn can read its column names.
        /// </summary>
        private DataTable dt;

        public ColumnExpandPagerPagerQueryPager(bool firstEx)
            : base(SessionManager.ConnectionString)
        {
            this.FieldNameIgnoreCase = false;
            _firstEx = firstEx;
        }

        protected override System.Data.DataTable DoQuery(DbHelper dbHelper)
        {
            // One-shot empty result: clearing the flag means only the first call is skipped.
            if (_firstEx)
            {
                dt = new DataTable();
                _firstEx = false;
                return dt;
            }

            // Without a QueryF2 key, the call throws with a message telling the user to run the
            // query first.
            if (!queryParams.ContainsKey("QueryF2"))
                throw new Exception("请先“查询”之后，再进行相应的操作！");

            dbHelper.AddParameter("@columnPageIndex", columnPageIndex);
            dbHelper.AddParameter("@columnPageSize", columnPageSize);

            dbHelper.AddParameter("@BillDateType", 1);
            // The start falls back to the 1st of the current month and the end to now, both passed
            // as strings through StringHelper.DateToString.
            dbHelper.AddParameter("@BillStartDate", StringHelper.DateToString(queryParams, "BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
            dbHelper.AddParameter("@BillEndDate", StringHelper.DateToString(queryParams, "BillEndDate", DateTime.Now));
            dbHelper.AddParameter("@BtypeID", queryParams.GetValue<string>("BTypeID", ""));
            dbHelper.AddParameter("@DeptID", queryParams.GetValue<string>("DeptID", ""));
            dbHelper.AddParameter("@ElyID", queryParams.GetValue<string>("ElyID", ""));
            dbHelper.AddParameter("@Summary", queryParams.GetValue<int>("Summary"));
            dbHelper.AddParameter("@IsHistory", queryParams.GetValue<int>("IsHistory", 0));
            dbHelper.AddParameter("@OperatorID", SessionManager.UserID);
            // @ColumnCount is an output parameter; its value arrives in _outputParams after
            // execution.
            dbHelper.AddOutputParameter("@ColumnCount", 1);

            IHashObject _outputParams = new HashObject();
            dt = dbHelper.ExecuteProcedureAndOutputParameter("UP_MF_MoneyDistributedQuery", out _outputParams);

            // A missing count becomes 0.
            ItemCount = _outputParams.GetValue<int>("@ColumnCount", 0);
            return dt;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);

            // Only a positive columnPageSize replaces the size; 0 or less keeps the previous
            // value, which is 10 at first.
            int psize = queryParams.GetValue<int>("columnPageSize");
            if (psize > 0)
            {
                columnPageSize = psize;
            }

            // The index is overwritten with whatever GetValue returns, with no check.
            columnPageIndex = queryParams.GetValue<int>("columnPageIndex");
        }

        public override int GetItemCount()
        {
            return ItemCount;
        }

        /// <summary>
        /// Adds a caption and a data field, under the group name Total, for every column except
        /// FinanceID, FinanceCode and FinanceName; captions get two trailing spaces. For example,
        /// columns FinanceID, FinanceName, A and B yield captions "A  " and "B  " with fields A and
        /// B.
        /// </summary>
        public void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Total";
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string[] arr = new string[] { "FinanceID", "FinanceCode", "FinanceName" };
                string name = dt.Columns[i].ColumnName.ToString();
                if (Array.IndexOf(arr, name) < 0)
                {
                    info.Captions.Add(name + "  ");
                    info.DataFields.Add(string.Format("{0}", name));
                }
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("_customCount", ItemCount);
        }
    }
}
