/*
 * Backs a product selection dialog page and its paged grid. Initialize fills page parameters with
 * defaults, turns them into view flags in Context and hands them to TCPTtypePagerSource. That
 * source pages through the UP_BD_TCPTtypeList procedure. DoSum reports a count only after DoQuery
 * has stored a table; before that it gives 0.
 */
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.TCSelector;
using D9.Model.BaseInfo;
using System;
using System.Management;

namespace D9.Base.TCSelector
{
    public class TCPTtype : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 600;

            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }

            if (!pageParams.ContainsKey("GoodsID"))
            {
                pageParams["GoodsID"] = "0";
            }

            // showSelect counts as on only when its text is exactly "1"; the defaulted "0" or any
            // other value gives false.
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams.GetValue<string>("SearchStr") : "";

            // Any GoodsID other than the text "0" counts as a chosen good. It narrows the search
            // box to 395 instead of 520 and turns on stock quantities in the query.
            bool haveGoods = pageParams["GoodsID"].ToString() == "0" ? false : true;
            Context["haveGoods"] = haveGoods;
            Context["textWidth"] = haveGoods ? 395 : 520;

            // Written into pageParams before the pager source copies them, so the stored procedure
            // receives showStockQty.
            pageParams["showStockQty"] = haveGoods;
            Context["gridData"] = new TCPTtypePagerSource(pageParams);
        }

        [WebMethod]
        [NeedSyncProxy]
        public string GetWhsName(int whsID)
        {
            D9.BLL.BaseInfo.TCSelector.TCPTtypeBLL.TCPTtypeBLL tcpTtypeBLL = new D9.BLL.BaseInfo.TCSelector.TCPTtypeBLL.TCPTtypeBLL();
            return tcpTtypeBLL.GetWhsName(whsID);
        }

        protected override int GetMenuId()
        {
            return 2516;
        }
    }

    [Serializable]
    public class TCPTtypePagerSource : SpPagerDataSource
    {
        System.Data.DataTable table;

        public TCPTtypePagerSource(HashObject param)
            : base(SessionManager.ConnectionString)
        {
            // The caller's values are copied first; the paging defaults below then overwrite any
            // PageNo or PageSize they held.
            param.CopyTo(queryParams);
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            // A missing or empty BTypeID is sent as 0; the other keys below are filled only when
            // absent.
            if (!param.ContainsKey("BTypeID") || param["BTypeID"].ToString() == "")
            {
                queryParams["BTypeID"] = 0;
            }
            if (!queryParams.ContainsKey("SearchStr"))
            {
                queryParams["SearchStr"] = "";
            }
            if (!queryParams.ContainsKey("ExactSearchStr"))
            {
                queryParams["ExactSearchStr"] = "";
            }
            if (!queryParams.ContainsKey("showStopped"))
            {
                queryParams["showStopped"] = false;
            }
        }
        protected override System.Data.DataTable DoQuery(Galbenia.Web.Script.DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            // Converts the zero-based first row into a one-based page number. For example, first
            // 30 with count 15 gives ceil(31/15) = 3, and first 0 gives page 1.
            int pageNo = (int)Math.Ceiling((decimal)(first + 1) / count);

            queryParams["PageSize"] = count;
            queryParams["PageNo"] = pageNo;

            table = dbHelper.ExecuteProcedure("UP_BD_TCPTtypeList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total comes from the rowcount column of the first returned row; a missing or
                // empty table gives 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
}
