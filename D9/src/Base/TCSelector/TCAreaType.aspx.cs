/*
 * Shows an area-type grid. Initialize sets defaults for showSelect ("0") and ParID ("1"),
 * publishes view flags, and hands pageParams to TCAreaTtypePagerSource. The pager copies those
 * params and pages through the UP_BD_TCAreaTypeList stored procedure. DoSum reads its total from
 * the table cached by the last DoQuery, so it gives 0 until a query has returned rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo.TCSelector;
using Galbenia.Task;
using D9.BLL;

namespace D9.Base.TCSelector
{
    public class TCAreaType : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();

            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }

            if (!pageParams.ContainsKey("ParID"))
            {
                pageParams["ParID"] = "1";
            }

            // showSelect is true only for the exact string "1".
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams.GetValue<string>("SearchStr") : "";
            Context["gridData"] = new TCAreaTtypePagerSource(pageParams);

            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 600;
        }

        [WebMethod]
        public int GetParID(int areaId)
        {
            return new TCAreaTypeBLL().GetParID(areaId);
        }

        protected override int GetMenuId()
        {
            return 2511;
        }
    }

    [Serializable]
    public class TCAreaTtypePagerSource : SpPagerDataSource
    {
        private DataTable table;

        public TCAreaTtypePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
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

            if (!queryParams.ContainsKey("IsOverLevel"))
            {
                queryParams["IsOverLevel"] = 0;
            }

            if (!queryParams.ContainsKey("showStopped"))
            {
                queryParams["showStopped"] = false;
            }

            // Any text in either search string sets IsTree to false; IsTree is true only when both
            // are empty.
            queryParams["IsTree"] = queryParams["SearchStr"].ToString() == "" && queryParams["ExactSearchStr"].ToString() == "" ? true : false;
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            // Turns a zero-based first-row offset into a one-based page number: first 30 and count
            // 15 give ceil(31 / 15) = 3.
            int p = (int)Math.Ceiling(((decimal)first + decimal.One) / (decimal)count);
            queryParams["PageSize"] = count;
            queryParams["PageNo"] = p;

            table = dbHelper.ExecuteProcedure("UP_BD_TCAreaTypeList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total comes from the rowcount column of the first row of the cached table;
                // with no rows it stays 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
}
