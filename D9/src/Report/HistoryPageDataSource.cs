/*
 * Paged data source for historical buy or sale prices. DoQuery turns a zero-based row offset into
 * a page number, fills stored-procedure parameters from the shared query hash, and keeps the
 * result table. DoSum then reads the total row count from that kept table, so DoQuery must run
 * before DoSum. In reporting mode all rows are requested as one page.
 */
using D9.BLL;
using Galbenia.Task;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace D9.Report
{
    [Serializable()]
    public class HistoryPageDataSource : SpPagerDataSource
    {
        private DataTable _table;
        /// <summary>
        /// Seeds PageNo 1 and PageSize 100, the same values the GetValue defaults in DoQuery fall
        /// back to.
        /// </summary>
        public HistoryPageDataSource(string connstring, IHashObject queryParms)
            : base(connstring)
        {
            this.queryParams = queryParms;
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 100;
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Maps the offset to a 1-based page. With count 100, first 0 gives ceil(1/100) = 1 and
            // first 100 gives ceil(101/100) = 2. A zero count would divide by zero, so the page
            // stays 1.
            int pageNo = 1;
            if (count != 0)
                pageNo = (int)Math.Ceiling(((decimal)first + 1) / count);
            else
                pageNo = 1;

            queryParams["PageSize"] = count;

            // Reporting asks for one page of 9999999 rows, which overrides the page size set just
            // above.
            if (IsReporting)
            {
                queryParams["PageNo"] = 1;
                queryParams["PageSize"] = 9999999;
            }
            else
            {
                queryParams["PageNo"] = pageNo;
            }

            dbHelper.AddParameter("@pageNo", queryParams.GetValue<int>("PageNo", 1));
            dbHelper.AddParameter("@pageSize", queryParams.GetValue<int>("PageSize", 100));
            dbHelper.AddParameter("@BtypeID", queryParams.GetValue<int>("BtypeID", 0));
            dbHelper.AddParameter("@GoodsID", queryParams.GetValue<int>("GoodsID", 0));
            dbHelper.AddParameter("@OperatorID", D9.BLL.SessionManager.UserID);
            // Tag 1 selects the buy-price procedure; any other value, or no Tag at all, selects
            // sale prices.
            if (queryParams.GetValue<int>("Tag", 0) == 1)
            {
                _table = dbHelper.ExecuteProcedure("UP_PD_HistoryBuyPrice");
            }
            else
            {
                _table = dbHelper.ExecuteProcedure("UP_PD_HistorySalePrice");
            }

            return _table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {

            itemCount = 0;
            if (_table != null && _table.Rows.Count > 0)
            {
                // The total comes from the rowcount column of the first row of the table DoQuery
                // kept. With no table or no rows, the count stays 0.
                itemCount = Convert.ToInt32(_table.Rows[0]["rowcount"]);
            }

            IHashObject retVal = new HashObject();
            if (_table == null)
            {
                return retVal;
            }

            return retVal;
        }
    }
}
