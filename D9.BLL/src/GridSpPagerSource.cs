/*
 * Grid paging source that hands the querying to caller-supplied callbacks. DoQuery turns the base
 * class's first-row index and row count into a page number, writes paging, ordering and reporting
 * values into queryParams, and stores the callback's table; DoSum reads the total count and
 * optional footer sums from that stored table, so it relies on DoQuery having run. Unless
 * ContinueFirstCheck approves, the first query returns an empty grid and later ones need a QueryF2
 * entry.
 */
using System.Data;
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Common;
using D9.Interface.Model;
using D9.Model;

namespace D9.BLL
{
    /// <summary>
    /// 网格页码数据源
    /// </summary>
    [Serializable]
    public class GridSpPagerSource : SpPagerDataSource
    {

        /// <summary>
        /// 查询数据用的参数部件
        /// </summary>
        public IHashObject HashData { get; set; }

        /// <summary>
        /// 列表查询的返回结果
        /// </summary>
        private DataTable table;
        /// <summary>
        /// 单据列表查询回调委托
        /// </summary>
        private QueryFun<IResultData> queryTable;
        /// <summary>
        /// Optional footer-sum callback, used by DoSum only when the SameGraidTotalFooter setting
        /// is 1.
        /// </summary>
        private QueryFun<IHashObject> SumTable;

        /// <summary>
        /// 继续第一次检测委托
        /// </summary>
        private ContinueFirstCheck _ContinueFirstCheck = null;


        public GridSpPagerSource(IHashObject param, QueryFun<IResultData> Query)
            : this(param, null, Query, null)
        { }
        public GridSpPagerSource(IHashObject param, QueryFun<IResultData> fquery, QueryFun<IHashObject> fSum)
            : this(param, null, fquery, fSum)
        { }
        public GridSpPagerSource(IHashObject param, ContinueFirstCheck continueFirstCheck, QueryFun<IResultData> fquery)
            : this(param, continueFirstCheck, fquery, null)
        { }
        public GridSpPagerSource(IHashObject param, ContinueFirstCheck continueFirstCheck, QueryFun<IResultData> fquery, QueryFun<IHashObject> fSum)
            : base(SessionManager.ConnectionString)
        {
            // Defaults are written first, then overwritten by any matching keys from param.
            this.queryParams["ParID"] = 1;
            this.queryParams["PageNo"] = 1;
            this.queryParams["PageSize"] = 15;
            this.queryParams["FullName"] = string.Empty;
            this.queryParams["UserCode"] = string.Empty;
            this.queryParams["showStopped"] = false;//是否显示停用项
            if (param != null)
            {
                param.CopyTo(this.queryParams);
            }
            this.queryTable = fquery;
            this.SumTable = fSum;
            _ContinueFirstCheck = continueFirstCheck;


        }

        /// <summary>
        /// Records whether DoQuery has already returned its initial empty table.
        /// </summary>
        int executeCount = 1;
        /// <summary>
        /// 查询显示的数据
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            //默认查询
            dbHelper.FieldNameToLower = false;
            int toCount = 1;//默认页码
            if (count != 0)
            {
                // first is zero-based, so with 15 rows per page first 0 gives page 1, 15 gives
                // ceil(16/15) = 2 and 30 gives 3; a count of 0 falls back to page 1.
                toCount = (int)Math.Ceiling(((first + 1).ToDecimal()) / (count));//第一个序号除以页面显示的条数 = 此时的页码
            }
            else
            {
                toCount = 1;
            }

            this.queryParams["PageSize"] = count;

            // A true result from ContinueFirstCheck skips this guard; a missing delegate or a
            // false result applies it.
            if ((_ContinueFirstCheck == null) || (_ContinueFirstCheck != null && _ContinueFirstCheck(queryParams, dbHelper) == false))
            {
                if (executeCount <= 1)
                {
                    //第一次默认返回空表
                    executeCount += 1;
                    // The first guarded call yields an empty table, so the grid opens without
                    // running the query.
                    return new DataTable();
                }
                else if (!this.queryParams.ContainsKey("QueryF2"))
                {
                    // Later guarded calls refuse to query unless queryParams holds QueryF2.
                    throw new Exception("请先“查询”之后，再进行相应的操作！");
                }
            }

            string orderClause = this.GetOrderClause();
            // Only the lowercase "order by" text is stripped before the clause goes into
            // OrderClause.
            if (!string.IsNullOrWhiteSpace(orderClause))
            {
                //传进来的数据有时带有order by，有时候不带。所以需要用replace全部去掉，再添加上
                this.queryParams["OrderClause"] = orderClause.Replace("order by", string.Empty);
            }

            if (this.IsReporting)
            {
                // Reporting asks for page 1 with 9999999 rows so one call returns every row.
                this.queryParams["PageNo"] = 1;
                this.queryParams["PageSize"] = 9999999;
                this.queryParams["IsReporting"] = 1;
                table = (DataTable)queryTable(this.queryParams, dbHelper).Data;
            }
            else
            {
                this.queryParams["PageNo"] = toCount;
                this.queryParams["IsReporting"] = 0;
                table = (DataTable)queryTable(this.queryParams, dbHelper).Data;
            }

            return table;
        }
        /// <summary>
        /// 汇总数据
        /// </summary>
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            // The callback's table must carry the total in a rowcount column on its first row;
            // with no table or no rows the count stays 0.
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);



            IHashObject result = new HashObject();
            if (table == null || table.Rows.Count == 0)
            {
                // With no rows, no footer sums are computed.
                return result;
            }
            // The sum callback runs only when set and the setting reads 1, with 0 as the fallback.
            if (SumTable != null && D9.BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.SameGraidTotalFooter, 0) == 1)
            {
                result = SumTable(queryParams, dbHelper);
            }
            return result;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            //增加网格汇总
            foreach (KeyValuePair<string, object> pair in this.GetSumData())
            {
                // Copies each pair from the base class's GetSumData into the grid's summary items.
                items.Add(pair.Key, pair.Value);
            }
        }

    }
}
