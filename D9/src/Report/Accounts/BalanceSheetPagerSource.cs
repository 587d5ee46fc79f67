/*
 * Builds a paged two-sided balance sheet: DoQuery sends the end date, level, zero-hiding flag and
 * user to UP_MF_BalanceSheetQuery, keeps the first result table, then adjusts the right-side
 * TotalB figures so both sides agree. DoQuery calls DoSum twice: first with balancing set, so sums
 * always come back, and then under the report-sum setting, to build a closing total row. DoSum
 * reads the rows DoQuery stored in table, so it must run after DoQuery.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Model;

namespace D9.Report.Accounts
{
    [Serializable]
    public class BalanceSheetPagerSource : Galbenia.Web.Script.SpPagerDataSource
    {
        #region 别的物件
        [NonSerialized]
        private DataTable table;

        /// <summary>
        /// Set while DoQuery balances the two sides, which needs the sums whatever the totals
        /// setting says.
        /// </summary>
        [NonSerialized]
        private bool balancing;
        #endregion

        #region 构造
        /// <summary>
        /// 初始化该类实例
        /// </summary>
        /// <param name="_params">参数</param>
        public BalanceSheetPagerSource(IHashObject _params)
            : base(SessionManager.ConnectionString)
        {
            // DoQuery reads the keys DeadlineDate, Lvl and CheckHidZero from these; missing keys
            // fall back to today, 1 and 0.
            queryParams = _params;
        }
        #endregion

        #region 重载基类方法
        /// <summary>
        /// 执行查询，返回当前页的结果
        /// </summary>
        /// <param name="dbHelper">数据库助手类</param>
        /// <param name="first">开始行索引</param>
        /// <param name="count">获取行数</param>
        /// <returns>返回一个装有结果的DataTable对象</returns>
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.AddParameter("@EndDate", queryParams.GetValue<string>("DeadlineDate", DateTime.Now.Date.ToString()));
            dbHelper.AddParameter("@Lvl", queryParams.GetValue<int>("Lvl", 1));
            dbHelper.AddParameter("@HidZero", queryParams.GetValue<int>("CheckHidZero", 0));
            dbHelper.AddParameter("@UserID", SessionManager.UserID);


            DataTable[] tbs = dbHelper.ExecuteProcedureEx("UP_MF_BalanceSheetQuery");
            if (tbs != null)
            {
                table = tbs[0];
            }
            else
            {
                // With no result sets, the previous table is returned unchanged, or null on the
                // first call.
                return table;
            }

            if (table.Rows.Count > 0)
            {
                decimal init = 0, init2 = 0;
                // A second result set holds a replacement figure in its first cell; the first row
                // named 未分配利润 takes it, and init keeps the old value for the correction below.
                if (tbs.Length > 1)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        if (dr["FinanceNameB"].ToString().Trim() == "未分配利润")
                        {
                            init = Convert.ToDecimal(dr["TotalB"]);
                            init2 = Convert.ToDecimal(tbs[1].Rows[0][0]);
                            dr["TotalB"] = init2;
                            break;
                        }
                    }
                }

                int itemCount = 0;
                balancing = true;
                IHashObject dr1 = DoSum(dbHelper, out  itemCount);
                balancing = false;
                // Example: sums of 1000 and 950 with init 30 and init2 40 give 1000 - 950 + 30 -
                // 40 = 40.
                decimal difference = Convert.ToDecimal(dr1["Total"]) - Convert.ToDecimal(dr1["TotalB"]) + init - init2;


                if (difference != 0)
                {

                    // Every row named 其他资本 absorbs the difference; an empty cell becomes the
                    // difference itself.
                    foreach (DataRow dr in table.Rows)
                    {
                        if (dr["FinanceNameB"].ToString().Trim() == "其他资本")
                        {
                            dr["TotalB"] = dr["TotalB"] == DBNull.Value ? difference : difference + Convert.ToDecimal(dr["TotalB"]);
                        }
                    }
                }
                // This runs even when the difference is zero; in the example, TotalB grows by 40 -
                // 30 + 40 = 50.
                foreach (DataRow dr in table.Rows)
                {
                    if (dr["FinanceNameB"].ToString().Trim() == "所有者权益类")
                    {
                        dr["TotalB"] = difference + Convert.ToDecimal(dr["TotalB"]) - init + init2;
                    }

                }
                
                   // The sums are taken after the adjustments and before the total row is added,
                   // so that row does not count itself.
                   IHashObject dr2 = DoSum(dbHelper, out  itemCount);
                   DataRow dr4 = table.NewRow();
                   dr4["FinanceName"] = "合计";
                   // With the totals hidden the sums are empty, and the row's cells stay empty.
                   dr4["Total"] = dr2["Total"] ?? DBNull.Value;
                   dr4["FinanceNameB"] = "";
                   dr4["TotalB"] = dr2["TotalB"] ?? DBNull.Value;
                   table.Rows.Add(dr4);
            }

            return table;
        }
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;

            decimal total = 0, totalB = 0;

            if (table != null && table.Rows.Count > 0)
            {
                itemCount = table.Rows.Count;
            }

            IHashObject dr3 = new HashObject();

            //判断是否显示合计
            if (!balancing && ConfigData.GeteValue<int>(ConfigKey.ReportSum, 0, null) == 0)
            {
                // itemCount is already set when this empty object returns.
                return dr3;
            }



            foreach (DataRow dr in table.Rows)
            {
                // A cell is summed only when its own Path or PathB text is exactly five characters
                // long; the appended total row has empty paths, so later sums skip it.
                int len = dr["Path"].ToString().Length;
                int lenB = dr["PathB"].ToString().Length;
                if (len == 5)
                {
                    total += Convert.ToDecimal(dr["Total"]);
                }
                if (lenB == 5)
                {
                    totalB += Convert.ToDecimal(dr["TotalB"]);
                }
            }

            dr3["Total"] = total;
            dr3["TotalB"] = totalB;
          

            return dr3;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {

            // Each pair from GetSumData becomes one summary item.
            foreach (KeyValuePair<String, object> i in GetSumData())
            {
                items.Add(i.Key, i.Value);
            }

        }
        #endregion
    }

}
