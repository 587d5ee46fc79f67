/*
 * SQL-backed pager that lists notices filtered by date range, publisher, title text and
 * description text from queryParams. Built with firstEx true, its first DoQuery returns an empty
 * table and clears the flag, so only later queries reach the database. SetQueryParams also accepts
 * optional column paging values.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using D9.BLL;
using Galbenia.Task;

namespace D9.Report
{
    [Serializable()]
    public class NoticeSetPagerPagerQueryPager : DbPagerDataSource
    {
        public NoticeSetPagerPagerQueryPager(bool firstEx) : base(D9.BLL.SessionManager.ConnectionString)
        {
            FieldNameIgnoreCase = false;
            _firstEx = firstEx;
        }

        private int ItemCount = 0;
        private int columnPageIndex = 1;
        private int columnPageSize = 10;
        private bool _firstEx = false;
        private DataTable dt;

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // One-shot skip: the flag is reset here, so the next call runs the real query.
            if (_firstEx)
            {
                dt = new DataTable();
                _firstEx = false;
                return dt;
            }

            // Missing date bounds default to 1900 and 2999, wide enough to admit any stored notice
            // date.
            dbHelper.AddParameter("@BEGINDATE", queryParams.GetValue<string>("BillStartDate", "1900-01-01"));
            dbHelper.AddParameter("@ENDDATE", queryParams.GetValue<string>("BillEndDate", "2999-01-01"));
            dbHelper.AddParameter("@Publisher", queryParams.GetValue<int>("Publisher", 1));   
            dbHelper.AddParameter("@Title", queryParams.GetValue<string>("Title", ""));
            dbHelper.AddParameter("@Description", queryParams.GetValue<string>("Description", ""));
            string Sql =
@"select NoticeID,NoticeTitle,NoticeDate,NoticePublisher,NoticeUrl,NoticeDescription,0 as multi from SS_NoticeInfo
where NoticeDate BETWEEN @BEGINDATE AND @ENDDATE";
            // The publisher filter is added only when Publisher is above zero; otherwise notices
            // from every publisher match.
            if (queryParams.GetValue<int>("Publisher", 0) > 0)
            {
                Sql += " AND NoticePublisher in (select typeid from [dbo].[UF_OT_Split_Int](@PUBLISHER,',')) ";
            }
            // An empty title or description gives the pattern '%%', which matches any non-null
            // text.
            Sql += " AND NoticeTitle LIKE '%'+@TITLE+'%' AND NoticeDescription LIKE '%'+@Description+'%'";
            dt = dbHelper.ExecuteSQL(Sql);
            return dt;
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // A missing or non-positive columnPageSize keeps the current size, which starts at 10.
            // columnPageIndex is taken as given.
            int pageSize = queryParams.GetValue<int>("columnPageSize");
            if (pageSize > 0)
                this.columnPageSize = pageSize;
            columnPageIndex = queryParams.GetValue<int>("columnPageIndex");
        }

        public override int GetItemCount()
        {
            return this.ItemCount;
        }
    }
}
