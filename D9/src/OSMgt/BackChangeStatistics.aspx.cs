/*
 * Builds a return and exchange statistics report: a paged grid filled by the stored procedure
 * UP_OS_BackChangeStatistics, plus a line chart and a pie chart. The grid lambda binds query
 * values with fallbacks that match the default plan from GetSysPlan, which covers the first day of
 * the current month up to today. Both chart sources share the filter shape in ChartParam. Each one
 * clears its items, skips querying while backreason is null, builds a WHERE fragment from
 * queryParams, runs an inline SQL query and copies the resulting series into its own ChartItems.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using D9.Common;

namespace D9.OSMgt
{
    public class BackChangeStatistics : ReportParent
    {
        public override void InitializeContext()
        {
            //页面默认高
            Context["width"] = Convert.ToInt32(Context["DefaultWidth"]) / 2 - 240;
            // Integer division applies before the subtraction, so a DefaultHeight of 800 gives 800
            // / 2 - 40 = 360.
            Context["height"] = Convert.ToInt32(Context["DefaultHeight"]) / 2 - 40;
            // Each chart source runs DoRefresh in its constructor, which leaves it empty until a
            // query sets backreason.
            Context["chartdatasource"] = new BackOrderChartDatasource();
            Context["piedatasource"] = new BackOrderChartPieDatasource();
        }

        /// <summary>
        /// 返回方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            HashObject pageObj = new HashObject();
            // Steps back Day - 1 days to reach the first of the current month; on day 18,
            // AddDays(-18 + 1) moves back 17 days to day 1.
            pageObj["BillStartDate"] = DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1);
            pageObj["BillEndDate"] = DateTime.Now.Date;
            // These values seed the page's default query plan alongside the month-to-date date
            // range.
            pageObj["BackType"] = 2;
            pageObj["backReason"] = 0;
            return pageObj;
        }

        /// <summary>
        /// 返回数据源
        /// </summary>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {

            // The lambda runs for each grid query and binds every stored-procedure parameter,
            // substituting a fallback when the query lacks a value.
            return new D9.BLL.GridSpPagerSource(pageParams, (param, task) =>
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();
                // Paging falls back to page 1 with 15 rows per page.
                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));

                // The fallback dates are formatted as yyyy-MM-dd strings and cover the same
                // first-of-month to today window as GetSysPlan.
                task.AddParameter("@BillStartDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@PICID", param.GetValue<string>("PICID", ""));
                task.AddParameter("@BackType", param.GetValue<int>("BackType", 2));
                // The fallback "全部" is the same value that both chart WHERE builders treat as
                // applying no reason filter.
                task.AddParameter("@BackReason", param.GetValue<string>("BackReason", "全部"));

                // The procedure's table is wrapped in an IResultData obtained from the container,
                // and that wrapper is what the pager receives.
                DataTable dt = task.ExecuteProcedure("UP_OS_BackChangeStatistics");
                resultData.Data = dt;
                return resultData;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            // The base class uses this fixed menu id for the page's menu lookups.
            return 4562;
        }

        /// <summary>
        /// 内部传参使用的结构
        /// </summary>
        [Serializable]
        public class ChartParam
        {
            /// <summary>
            /// Both chart sources treat a null backreason as a sign that no query has been applied
            /// yet, and the value "全部" as meaning all reasons.
            /// </summary>
            public DateTime billstartdate;  //单据开始日期
            public DateTime billenddate;  //单据结束日期
            public int backtype;  //退换货类型
            public string backreason;  //退换货原因
            public string picid;
        }

        /// <summary>
        /// 线性图
        /// </summary>
        [Serializable]
        public class BackOrderChartDatasource : ChartDataSource<BackChangeStatistics.ChartParam>
        {
            public BackOrderChartDatasource()
            {
                // Loads the chart as soon as it is constructed; with unset parameters this only
                // clears the items.
                DoRefresh();
            }

            protected override void DoRefresh()
            {
                // Items are cleared before the null check so that an early return leaves an empty
                // chart rather than stale data.
                ClearItems();
                if (this.queryParams.backreason == null)
                {
                    return;
                }
                GetChartDataSource();
            }
            /// <summary>
            /// 商品统计
            /// </summary>
            /// <returns></returns>
            public void GetChartDataSource()
            {
                // The helper is disposed when the block ends, including on the early return for an
                // empty result.
                using (var task = new DbHelper(SessionManager.ConnectionString))
                {
                    StringBuilder whereStr = BuildWhereStr();
                    string sql = GetTopQuery(whereStr);
                    IHashObjectList dbList = task.Select(sql);
                    // With no rows, ChartItems stays empty because it was cleared in DoRefresh.
                    if (dbList.Count <= 0)
                    {
                        return;
                    }

                    // The series is built in a temporary single-item ChartDataSource, and its
                    // ChartItems are then copied into this instance.
                    var chartData = new ChartDataSource();
                    var item = chartData.AddItem();
                    foreach (HashObject BillType in dbList)
                    {
                        var fullName = string.Empty;
                        fullName = BillType.GetValue<string>("fullname");
                        // Long names are cut to 7 characters plus "...", so a 10-character name
                        // becomes 7 characters followed by "...", also 10 characters in all.
                        if (fullName.Length > 7)
                        {
                            fullName = fullName.Substring(0, 7) + "...";
                        }
                        item.AddCoordinate(fullName, BillType.GetValue<decimal>("qtycount"));
                    }

                    foreach (var x in chartData.ChartItems)
                    {
                        ChartItems.Add(x);
                    }
                }
            }

            /// <summary>
            /// 商品销售前十
            /// </summary>
            /// <param name="whereStr"></param>
            /// <returns></returns>
            private string GetTopQuery(StringBuilder whereStr)
            {

                // Ranks goods by summed quantity converted by the unit factor, using 1 when no
                // factor is found. Detail rows with GoodsID 0 resolve their goods and unit through
                // OS_GoodsRelation by MerchantCode. {1} is the session's quantity decimal places
                // used by ROUND, and {0} is the fragment from BuildWhereStr.
                return string.Format(@"SELECT TOP 10  GoodsName AS fullname,ROUND(SUM(Qty*IsNUll(u.Convfactor,1)),{1}) AS qtycount 
                                FROM OS_OrderDetailAll d
                                INNER JOIN OS_OrderBillAll B On b.Billno=d.Billno
                                LEFT JOIN dbo.OS_GoodsRelation r ON d.MerchantCode=r.MerchantCode
                                LEFT JOIN BD_Goods G On G.GoodsID=CASE WHEN d.GoodsID=0 Then r.GoodsID ELSE D.GoodsID END
                                LEFT JOIN dbo.BD_Goods_Price u ON CASE WHEN d.GoodsID=0 THEN r.UnitID ELSE d.UnitID END = u.UnitID AND u.GoodsID=g.GoodsID
                                WHERE B.BillType=1 AND ISCreate=1 {0}
                                GROUP BY GoodsName ORDER BY ROUND(SUM(Qty*IsNUll(u.Convfactor,1)),{1}) DESC 
                                ", whereStr.ToString(), D9.Common.D9DitSettingsSession.GetDitSessionValue().QtyDit);
            }
            /// <summary>
            /// 构造查询条件
            /// </summary>
            /// <returns></returns>
            private StringBuilder BuildWhereStr()
            {
                StringBuilder whereStr = new StringBuilder();
                // Every fragment starts with " AND" so it can follow the fixed BillType and
                // ISCreate conditions.
                whereStr.AppendFormat(" AND BackType={0}", queryParams.backtype);
                if (queryParams.backreason != "全部")
                {
                    // Single quotes in the reason are doubled so that the value stays a single SQL
                    // string literal.
                    whereStr.AppendFormat(" AND BackReason='{0}'", queryParams.backreason.Replace("'", "''"));
                }

                // The date column is qualified as d.BillDate because this query joins detail and
                // bill tables. The dates are formatted to the day.
                whereStr.AppendFormat(" AND d.BillDate Between '{0}' AND '{1}'", queryParams.billstartdate.ToString("yyyy-MM-dd"), queryParams.billenddate.ToString("yyyy-MM-dd"));

                if (!string.IsNullOrEmpty(queryParams.picid))
                {
                    // The comma-separated picid value is passed to UF_OT_Split_Int with ',' as the
                    // separator, and bills whose picid matches a returned typeid are kept.
                    whereStr.AppendFormat(" AND EXISTS( SELECT 1 FROM dbo.UF_OT_Split_Int('{0}',',')a  WHERE a.typeid=b.picid)", queryParams.picid.Replace("'", "''"));
                }
                return whereStr;
            }

        }
        /// <summary>
        /// 饼状图
        /// </summary>
        [Serializable]
        public class BackOrderChartPieDatasource : ChartDataSource<BackChangeStatistics.ChartParam>
        {
            public BackOrderChartPieDatasource()
            {
                // Same pattern as the line chart: with no query set yet, construction only clears
                // the items.
                DoRefresh();
            }
            protected override void DoRefresh()
            {
                ClearItems();
                if (this.queryParams.backreason == null)
                {
                    return;
                }
                GetChartPieDataSource();
            }

            private void GetChartPieDataSource()
            {
                // The filter is built before the connection opens; it depends only on queryParams.
                StringBuilder whereStr = BuildWhereStr();
                using (var task = new DbHelper(SessionManager.ConnectionString))
                {
                    IHashObjectList backReasonCount = GetBackReasonCount(whereStr, task);
                    if (backReasonCount.Count <= 0)
                    {
                        return;
                    }

                    var chartData = new ChartDataSource();
                    var item = chartData.AddItem();
                    foreach (HashObject ReadmeLoss in backReasonCount)
                    {
                        var statusName = string.Empty;
                        statusName = ReadmeLoss.GetValue<string>("backreason");
                        // Each slice is labeled with a backreason value and sized by that reason's
                        // bill count, read as a double.
                        item.AddCoordinate(statusName, ReadmeLoss.GetValue<double>("b"));
                    }
                    foreach (var x in chartData.ChartItems)
                    {
                        ChartItems.Add(x);
                    }
                }
            }

            /// <summary>
            /// 按退换货原因统计单据数
            /// </summary>
            /// <param name="whereStr"></param>
            /// <param name="dbHelper"></param>
            /// <returns></returns>
            private IHashObjectList GetBackReasonCount(StringBuilder whereStr, DbHelper dbHelper)
            {
                // Counts bills per back reason from OS_OrderBillAll alone, so the columns in the
                // fragment are unqualified.
                string sql = string.Format(@"SELECT backreason,COUNT(*) AS b 
                                                  FROM OS_OrderBillAll Where BillType=1 AND ISCreate=1 {0}
                                                  GROUP BY backReason", whereStr.ToString());
                return dbHelper.Select(sql);
            }
            /// <summary>
            /// 构造查询条件
            /// </summary>
            /// <returns></returns>
            private StringBuilder BuildWhereStr()
            {
                StringBuilder whereStr = new StringBuilder();
                whereStr.AppendFormat(" AND BackType={0}", queryParams.backtype);
                if (queryParams.backreason != "全部")
                {
                    whereStr.AppendFormat(" AND BackReason='{0}'", queryParams.backreason.Replace("'", "''"));
                }
          
                // BillDate is unqualified here, unlike the line chart's d.BillDate, because this
                // query reads a single table.
                whereStr.AppendFormat(" AND BillDate Between '{0}' AND '{1}'", queryParams.billstartdate.ToString("yyyy-MM-dd"), queryParams.billenddate.ToString("yyyy-MM-dd"));

                if (!string.IsNullOrEmpty(queryParams.picid))
                {
                    // picid is unqualified for the same reason: only OS_OrderBillAll is in scope.
                    whereStr.AppendFormat(" AND EXISTS( SELECT 1 FROM dbo.UF_OT_Split_Int('{0}',',')a  WHERE a.typeid=picid)", queryParams.picid.Replace("'", "''"));
                }
                return whereStr;
            }
        }

    }
}
