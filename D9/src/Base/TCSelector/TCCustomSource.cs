/*
 * Supplies grid data for two selector pages. TCCustomPagerSource copies the caller's parameters
 * and adds paging, search defaults and the logged-in operator. Each DoQuery turns the grid's row
 * offset into a page number and runs a stored procedure. DoSum reads the total from the cached
 * result's rowcount column, so it depends on DoQuery having run first on the same instance.
 * TCCustomSourcePagerSource, used by TCCustomSource, runs a different procedure without page
 * arguments and adds only a search default.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using System.Data;
using D9.BLL;
using D9.Common;
using D9.Model;
using D9.BLL.BaseInfo;
using D9.DAL;
using Galbenia.Task;
using D9.DAL.BaseInfo;
namespace D9.Base.TCSelector
{
    /// <summary>
    /// TCCustom 的摘要说明
    /// </summary>
    [Serializable]
    public class TCCustomPagerSource : SpPagerDataSource
    {
        public TCCustomPagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            // The caller must pass a non-null param. TCCustom replaces a null pageParams with an
            // empty one before building this source.
            param.CopyTo(queryParams);
            // Starting values of page 1 with 15 rows; DoQuery overwrites both with what the grid
            // asks for.
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            if (!queryParams.ContainsKey(BaseModelField.SearchStr))
                queryParams[BaseModelField.SearchStr] = "";
            if (!queryParams.ContainsKey("ExactSearchStr"))
                queryParams["ExactSearchStr"] = "";
            // Sends the current login's user ID to the procedure as OperatorID.
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;
        }
        /// <summary>
        /// Keeps the last DoQuery result so DoSum can read its row count without another query.
        /// </summary>
        private System.Data.DataTable table;

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            // Converts the 0-based row offset into a 1-based page. For example, first=30 and
            // count=15 give ceil(31/15)=3.
            int pageNo = (int)Math.Ceiling((decimal)(first + 1) / (decimal)count);
            queryParams["PageSize"] = count;
            queryParams["PageNo"] = pageNo;
            table = dbHelper.ExecuteProcedure("UP_BD_TCCustomList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total comes from the first row's rowcount column. An empty or null result
                // leaves itemCount at 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
    /// <summary>
    /// 供应商管理列表
    /// </summary>
    public class TCCustomSource : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 400;
            // This dialog is 400 wide, while the other selectors here use 600 or 800.
            Context[TCCustomInfoNames.GridData] = new TCCustomSourcePagerSource(pageParams);
        }
    }
    /// <summary>
    /// TCCustom 的摘要说明
    /// </summary>
    [Serializable]
    public class TCCustomSourcePagerSource : DbPagerDataSource
    {
        /// <summary>
        /// Marked NonSerialized so the cached table is left out when the source is serialized;
        /// DoQuery refills it.
        /// </summary>
        [NonSerializedAttribute]
        private System.Data.DataTable table;
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            dbHelper.FieldNameToLower = false;
            table = dbHelper.ExecuteProcedure("UP_BD_TCCustomSourceList", queryParams);
            return table;
        }
        public TCCustomSourcePagerSource(IHashObject param) : base(SessionManager.ConnectionString)
        {
            // Unlike the other sources in this folder, this one accepts a null param and then
            // starts from empty query parameters.
            if (param != null)
            {
                param.CopyTo(queryParams);
            }
            if (!queryParams.ContainsKey("SearchStr"))
                queryParams["SearchStr"] = "";
        }
    }
}
