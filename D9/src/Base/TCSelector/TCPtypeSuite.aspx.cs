/*
 * Backs a selection dialog whose grid is paged through the UP_BD_TCPtypeSuiteList procedure.
 * Initialize publishes the search text and selection flag to Context and passes the page
 * parameters to TCPtypeSuitePagerSource. DoSum reports the total from the rowcount column of the
 * page that DoQuery last stored.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using System;
using System.Management;

namespace D9.Base.TCSelector
{
    public class TCPtypeSuite : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 800;

            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            // An absent SearchStr shows as an empty search box.
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams.GetValue<string>("SearchStr") : "";

            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }
            // Only the text "1" turns selection on; the default "0" does not.
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;

            Context["gridData"] = new TCPtypeSuitePagerSource(pageParams);
        }

        protected override int GetMenuId()
        {
            return 4515;
        }



        protected override void BindLimit()
        {
            base.BindLimit();
        }
    }

    [Serializable]
    public class TCPtypeSuitePagerSource : SpPagerDataSource
    {
        System.Data.DataTable table;
        public TCPtypeSuitePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            // Caller values are copied, PageNo and PageSize are reset, missing search strings
            // become empty, and OperatorID is always set to the logged-in user.
            param.CopyTo(queryParams);
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            if (!queryParams.ContainsKey("SearchStr"))
            {
                queryParams["SearchStr"] = "";
            }
            if (!queryParams.ContainsKey("ExactSearchStr"))
            {
                queryParams["ExactSearchStr"] = "";
            }
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;
        }
        protected override System.Data.DataTable DoQuery(Galbenia.Web.Script.DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            // Gives a one-based page from the zero-based first row. For example, first 0 with
            // count 15 gives page 1, and first 45 gives ceil(46/15) = 4.
            int pageNo = (int)Math.Ceiling((decimal)(first + 1) / count);

            queryParams["PageSize"] = count;
            queryParams["PageNo"] = pageNo;

            table = dbHelper.ExecuteProcedure("UP_BD_TCPtypeSuiteList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total comes from the first row's rowcount column; no stored table or no rows
                // means 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
}
