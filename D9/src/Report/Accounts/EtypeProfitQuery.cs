/*
 * Builds a profit report whose income and expense columns are produced dynamically by
 * UP_MF_EtypeProfitQuery. StartDate reads the current period's start from SS_MonthProc. That date
 * is the default BillStartDate and the pager's fallback begin date. The nested pager returns an
 * empty table on its first call and then requires QueryF2. It turns first/count into a page number
 * and fetches that page, and DoSum and the column expansion read the table it stored. Columns
 * whose character after the last underscore is 3 become income captions, and those with 4 become
 * expense captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;
using D9.Model;

namespace D9.Report.Accounts
{
    public class EtypeProfitQuery : ReportParent
    {
        public override void  InitializeContext()
        {
        }

        /// <summary>
        /// 本期的期初
        /// </summary>
        /// <returns></returns>
        private DateTime StartDate()
        { 
            // Matches one fixed Name in SS_MonthProc. The cast below requires the StartDate value
            // in the first returned row to be a non-null DateTime.
            string sql = @"SELECT StartDate FROM dbo.SS_MonthProc WHERE Name = '本期' ";
            DataRow row;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                row = task.ExecuteFirstRowSQL(sql);
            }

            return ((DateTime)row[0]);
        }
        public override IPagerDataSource DataSource(string conString)
        {
            // firstEx true makes the first DoQuery return an empty table, so the grid opens
            // without calling the procedure. StartDate costs one database query on each DataSource
            // call.
            return new ColumnExpandPagerPagerQueryPager(pageParams, true, StartDate());
        }

        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject param = new HashObject();
            // GetSysPlan runs its own StartDate query, separate from the one made in DataSource.
            param["BillStartDate"] = StartDate();
            param["SumType"] = 1;
            param["SumLayer"] = 6;
            // OrderType is a column-name string here and is passed straight to @OrderType.
            // GetReportData falls back to the same value.
            param["OrderType"] = "BTypeCode";
            param["ComContent"] = 0;
            return param;
        }

        protected override int GetMenuId()
        {
            return 3529;
        }

        /// <summary>
        /// 往来经营利润表
        /// </summary>
        [Serializable]
        public class ColumnExpandPagerPagerQueryPager : SpPagerDataSource, Galbenia.Web.Script.IPagerDataColumnExpands
        {
            /// <summary>
            /// Cleared by the first DoQuery, so only that one call skips the database.
            /// </summary>
            private bool _firstEx = false;

            [NonSerialized]
            private DataTable table;
            /// <summary>
            /// The constructor always overwrites this initial value with the date it is given.
            /// </summary>
            private DateTime _startDate = DateTime.Now;

            public ColumnExpandPagerPagerQueryPager(IHashObject param, bool firstEx, DateTime startDate)
                : base(SessionManager.ConnectionString)
            {
                this.FieldNameIgnoreCase = false;
                this.queryParams = param;
                _firstEx = firstEx;
                _startDate = startDate;
            }

            protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
            {
                if (_firstEx)
                {
                    table = new DataTable();
                    _firstEx = false;
                    return table;
                }


                if (!queryParams.ContainsKey("QueryF2"))
                {
                    // Every data request after the first throws unless QueryF2 is present in
                    // queryParams.
                    throw new Exception("请先“查询”之后，再进行相应的操作！");
                }

                int pageNo = 1;
                if (count == 0)
                {
                    pageNo = 1;
                }
                else
                {
                    // first is zero-based, so the page number is ceil((first+1)/count). With first
                    // 30 and count 15 that is ceil(31/15) = 3. A count of 0 takes the branch above
                    // instead, which avoids a decimal division by zero.
                    pageNo = (int)Math.Ceiling(((decimal)(first + 1)) / count);
                }


                // While reporting, up to 9999 rows are requested as one page, but PageNo is still
                // derived from first and count.
                if (IsReporting)
                {
                    queryParams["PageSize"] = 9999;
                }
                else
                {
                    queryParams["PageSize"] = count;
                }
                // These writes change the shared queryParams hash itself, so later readers,
                // including DoSum, see the computed PageNo and PageSize.
                queryParams["PageNo"] = pageNo;

                table = GetReportData(queryParams);
                return table;
            }

            public override void SetQueryParams(IHashObject queryParams)
            {
                base.SetQueryParams(queryParams);
            }

            protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
            {
                itemCount = 0;

                if (table != null && table.Rows.Count > 0)
                {
                    // The item count comes from the rowcount column of the first row, not from the
                    // number of rows in this page.
                    itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);

                }

                IHashObject sums = new HashObject();

                if (table == null)
                {
                    return sums;
                }
                if (table.Rows.Count <= 0)
                {
                    return sums;
                }

                // Totals are fetched only when ReportSum is exactly 1. Otherwise, and also when
                // the table is null or empty, an empty hash is returned.
                if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.ReportSum, 0) == 1)
                {
                    using (Task task = new Task(SessionManager.ConnectionString))
                    {
                        task.AddParameter("@BeginDate", queryParams.GetValue("BillStartDate", _startDate));
                        // An empty BillEndDate is replaced by DateTime.MaxValue.Date. Any other
                        // value is read as a DateTime.
                        task.AddParameter("@EndDate", queryParams.GetValue<string>("BillEndDate") == "" ? DateTime.MaxValue.Date : queryParams.GetValue<DateTime>("BillEndDate"));
                        task.AddParameter("@BTypeID", queryParams.GetValue("BTypeID", ""));
                        task.AddParameter("@DeptID", queryParams.GetValue("DeptID", ""));
                        task.AddParameter("@ElyID", queryParams.GetValue("ElyID", ""));
                        task.AddParameter("@FinanceID", queryParams.GetValue("FinanceID", ""));
                        task.AddParameter("@ComContent", queryParams.GetValue("ComContent", 0));
                        task.AddParameter("@IsHistory", queryParams.GetValue("IsHistory", 0));
                        task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                        // Only the first hash returned by UP_MF_EtypeProfitQuerySum is kept. Its
                        // keys become the summary items through GetSumData.
                        sums = task.ProcedureSelect("UP_MF_EtypeProfitQuerySum")[0];
                    }
                }

                return sums;
            }

            public override void AddSummaryItems(SummaryItemCollection items)
            {
                // Each key/value pair is added to the summary collection unchanged.
                foreach (System.Collections.Generic.KeyValuePair<string, Object> item in GetSumData())
                {
                    items.Add(item.Key, item.Value);
                }
            }

            //扩充列集合--两列
            public void ExpandColumns(Galbenia.Web.Script.ColumnExpandInfoList list)
            {
               
                 // The income group is added before the expense group, and both are filled from
                 // the table left by the last DoQuery.
                 ExpandColumn(list.Add("收入项目"));

                 ExpandColumn(list.Add("支出项目"));
            }
            public void ExpandColumn(Galbenia.Web.Script.ColumnExpandInfo info)
            {               
                string ColValue = ""; //字段内容
                int index = 0; //临时索引

                // Caption order follows the column order of the stored table, and table must be
                // non-null here.
                if (info.Name == "收入项目")
                {    
                    //循环所有字段列
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        //获取字段列名
                        string col = table.Columns[i].ColumnName.ToString();
                        //找到最后一个"_"，检查后面一个字符，如果是“3”就是收入项目
                        index = col.LastIndexOf("_");
                        // Only the single character after the last underscore is tested, so Rent_3
                        // and Rent_34 both match. The caption drops the last two characters, so
                        // Rent_3 gives Rent. A name ending in an underscore makes Substring throw
                        // ArgumentOutOfRangeException.
                        if (index != -1 && col.Substring(index + 1, 1) == "3")
                        {
                            //截取字段内容
                            ColValue = col.Substring(0, col.Length - 2);
                            //添加列信息到列表
                            info.Captions.Add(ColValue);
                            info.DataFields.Add(string.Format("{0}", col));
                        }
                    }
                }
                if (info.Name == "支出项目")
                {

                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        string col = table.Columns[i].ColumnName.ToString();
                        index = col.LastIndexOf("_");
                        // Same scan as the income branch, selecting columns whose character after
                        // the last underscore is 4.
                        if (index != -1 && col.Substring(index + 1, 1) == "4")
                        {
                            ColValue = col.Substring(0, col.Length - 2);                          
                            info.Captions.Add(ColValue);
                            info.DataFields.Add(string.Format("{0}", col));
                        }
                    }
                }
            }


            public DataTable GetReportData(IHashObject param)
            {
                DataTable result = new DataTable();
                // Opens its own Task on the session connection rather than using the DbHelper that
                // DoQuery received.
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", param.GetValue("BillStartDate", _startDate));
                    // Uses the same end-date rule as DoSum: an empty value becomes
                    // DateTime.MaxValue.Date.
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate") == "" ? DateTime.MaxValue.Date : param.GetValue<DateTime>("BillEndDate"));
                    task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                    task.AddParameter("@FinanceID", param.GetValue("FinanceID", ""));
                    task.AddParameter("@ComContent", param.GetValue("ComContent", 0));
                    task.AddParameter("@SumType", param.GetValue("SumType", 1));
                    task.AddParameter("@SumLayer", param.GetValue("SumLayer", 6));
                    task.AddParameter("@OrderType", param.GetValue("OrderType", "BTypeCode"));
                    // AscType defaults to 0. The SumType, SumLayer and OrderType fallbacks repeat
                    // GetSysPlan's defaults of 1, 6 and BTypeCode.
                    task.AddParameter("@AscType", param.GetValue("AscType", 0));
                    task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));

                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    result = task.ExecuteProcedure("UP_MF_EtypeProfitQuery");
                }
                return result;
            }
        }
    }
}
