/*
 * Exposes a paged list of logistics business units and a web method that downloads logistics
 * merchant records from an external API and stores them. Initialize places a BTypePagerSource in
 * the page context as the grid's data source. The grid calls DoQuery to fetch each page through
 * the supplied procedure delegate, and DoSum then reads the total row count from the table that
 * DoQuery left behind. LogistBtype turns the API result code into a success flag.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using StructureMap;
using D9.BLL.OSMgt;
using System.Data;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;
namespace D9.OSMgt
{
    public class LogistBtypeList : OSMgtParent
    {
        LogistBtypeListBLL bll = new LogistBtypeListBLL();

        public override void Initialize()
        {
            base.Initialize();
            // The grid reads this context key, so the data source must be built during
            // initialization.
            this.Context["gridDataSource"] = this.PageDataSource();
        }

       SpPagerDataSource PageDataSource()
        {
            HashObject param = new HashObject();
            param["ParId"] = 4;
            param["UserID"] = SessionManager.UserID;
            // The delegate runs the paging procedure with the merged query parameters and wraps
            // the returned data in a fresh result object.
            SpPagerDataSource pager = new BTypePagerSource(param, (task, queryParam) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                result.Data = task.ExecuteProcedure("UP_BD_QueryBtypeList", queryParam);
                return result;
            });
            return pager;
        }

        /// <summary>
        /// 物流商家档案
        /// </summary>
        [WebMethod]
        public bool LogistBtype()
        {
            LogisticsEntity entity = new LogisticsEntity();
            LogisticsDown down = new LogisticsDown();
            var retValue = down.CallAPI(entity);
            // A missing "code" reads as 0 and counts as success, so the records are inserted.
            if (retValue.GetValue<int>("code", 0) == 0)
            {
                return bll.InsertLogistBType(retValue);
            }
            else if (retValue.GetValue<int>("code", 0) == -1006)
            {
                // Code -1006 reports success without inserting anything.
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Keeps the last fetched page in a field so that DoSum can read the total from it.
    /// </summary>
    [Serializable]
    public class BTypePagerSource : SpPagerDataSource
    {
        /// <summary>
        /// Marked non-serialized, so after deserialization it is null until DoQuery runs again, and
        /// DoSum reports 0 items.
        /// </summary>
        [NonSerialized]
        DataTable table;
        Func<DbHelper, IHashObject, IResultData> query;
        public BTypePagerSource(IHashObject param, Func<DbHelper, IHashObject, IResultData> Query)
            : base(SessionManager.ConnectionString)
        {
            // These defaults are set first, and the caller's entries are copied over them
            // afterwards.
            queryParams["ParID"] = 1;
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            queryParams["FullName"] = "";
            queryParams["UserCode"] = "";
            queryParams["showStopped"] = false;
            if (param != null)
                param.CopyTo(queryParams);

            query = Query;
        }
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            int pageNo = 1;
            if (count != 0)
            {
                // Turns a zero-based row offset into a one-based page number. For example,
                // first=30 and count=15 give ceil(31/15) = 3.
                pageNo = (int)Math.Ceiling((decimal)(first + 1) / count);
            }
            else
            {
                // A zero count would divide by zero, so it falls back to page 1.
                pageNo = 1;
            }
            queryParams["PageSize"] = count;
            if (this.IsReporting)
            {
                // Reporting asks for one very large page so that all rows come back in a single
                // call.
                queryParams["PageNo"] = 1;
                queryParams["PageSize"] = 9999999;
                table = query(dbHelper, queryParams).Data as DataTable;
            }
            else
            {
                queryParams["PageNo"] = pageNo;
                table = query(dbHelper, queryParams).Data as DataTable;
            }
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The procedure is expected to repeat the total in a "rowcount" column, and the
                // first row is enough to read it.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
}
