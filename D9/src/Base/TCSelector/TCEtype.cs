/*
 * Runs a selector page with a paged grid that can reopen at the page the operator last used within
 * a department. Initialize defaults select mode and passes the page parameters to
 * TCEtypePagerSource. That source normalizes DeptID and the search flags. On the first bill query
 * without search text, it restores the saved page number from TCEtypeBLL; after that it pages by
 * the grid's offsets. The GetLastSelectPage web method gives the client the same lookup for a
 * department it names.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using System.Data;
using D9.BLL;
using D9.Common;
using D9.DAL;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo.TCSelector;
using Galbenia.Web.Ajax;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 客户出入库类型选择
    /// </summary>
    public class TCEtype : BasePageParent
    {
        /// <summary>
        /// 初始化后运行
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            if (!pageParams.ContainsKey(BaseInfoConst.ShowSelect))
            {
                pageParams[BaseInfoConst.ShowSelect] = "0";
            }
            Context[BaseInfoConst.ShowSelect] = pageParams[BaseInfoConst.ShowSelect].ToString() == "1";

            // The search text is read under TCEtypeFieldNames.SearchStr, while the pager source
            // defaults BaseInfoConst.SearchStr.
            Context[TCEtypeFieldNames.Search] = pageParams.ContainsKey(TCEtypeFieldNames.SearchStr) ? pageParams.GetValue<string>(TCEtypeFieldNames.SearchStr) : "";
            Context[TCEtypeFieldNames.GridData] = new TCEtypePagerSource(pageParams);
            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 600;
        }

        protected override int GetMenuId()
        {
            return 2514;
        }

        /// <summary>
        /// 机构选择
        /// </summary>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetLastSelectPage(int deptID, int pageSize)
        {
            // The operator comes from the session and the department from the client.
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCEtypeBLL bll = new TCEtypeBLL();
            return bll.GetLastSelectPage(operatorId, deptID, pageSize);
        }
    }
    /// <summary>
    /// TCEtype 的摘要说明
    /// </summary>
    [Serializable]
    public class TCEtypePagerSource : SpPagerDataSource
    {
        private System.Data.DataTable table;
        private bool Islocation = true;

        public TCEtypePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            param.CopyTo(queryParams);
            queryParams[BaseInfoConst.PageNo] = 1;
            queryParams[BaseInfoConst.PageSize] = 15;
            //由于许多地方调用BaseInfoCenter,所以这个参数需要统一起来.
            if (!queryParams.ContainsKey(BaseInfoConst.SearchStr))
                queryParams[BaseInfoConst.SearchStr] = "";
            if (!queryParams.ContainsKey(BaseInfoConst.ExactSearchStr))
                queryParams[BaseInfoConst.ExactSearchStr] = "";
            // A missing DeptID or an empty-string DeptID becomes 0, so the lookup and the
            // procedure receive a number.
            if (!queryParams.ContainsKey(TCEtypeFieldNames.DeptID) || queryParams.GetValue<string>(TCEtypeFieldNames.DeptID) == "")
                queryParams[TCEtypeFieldNames.DeptID] = 0;
            if (!queryParams.ContainsKey(BaseInfoConst.ShowStopped))
                queryParams[BaseInfoConst.ShowStopped] = false;
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            bool isBill = queryParams.GetValue<bool>(TCEtypeFieldNames.IsBill, false);
            // The last-select lookup is scoped to the current DeptID and runs on every query. A
            // null result is replaced so that Count can be read.
            IHashObject lastSelect = GetLastSelectPage(queryParams.GetValue<int>(TCEtypeFieldNames.DeptID, 0), count);
            if (lastSelect == null)
            {
                lastSelect = new HashObject();
            }
            // Same four conditions as the other selectors. Here only the page number is restored;
            // the parent is not changed.
            if (isBill && Islocation && IsNotSearch(queryParams) && lastSelect.Count != 0)
            {
                // Reads the saved page under TCEtypeFieldNames.PageNo and falls back to 1 when it
                // is missing.
                queryParams[BaseInfoConst.PageNo] = lastSelect.GetValue<int>(TCEtypeFieldNames.PageNo, 1);
                // Clearing the flag keeps every later query on the grid's own offsets.
                Islocation = false;
            }
            else
            {
                // For example, first=0 and count=15 give page 1, and first=45 gives page 4.
                int pageNo = (int)Math.Ceiling((decimal)(first + 1) / (decimal)count);
                queryParams[BaseInfoConst.PageNo] = pageNo;
            }
            queryParams[BaseInfoConst.PageSize] = count;
            table = dbHelper.ExecuteProcedure("UP_BD_TCEtypeList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // Returns the row count of the cached DoQuery result, or 0 when there are no rows.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }

        private IHashObject GetLastSelectPage(int deptID, int count)
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCEtypeBLL bll = new TCEtypeBLL();
            return bll.GetLastSelectPage(operatorId, deptID, count);
        }

        private bool IsNotSearch(IHashObject param)
        {
            // True only when neither search string has text; either one disables the saved-page
            // jump.
            string serchStr = param.GetValue<string>(BaseInfoConst.SearchStr, string.Empty);
            string exaSerchStr = param.GetValue<string>(BaseInfoConst.ExactSearchStr, string.Empty);
            return string.IsNullOrEmpty(serchStr) && string.IsNullOrEmpty(exaSerchStr);
        }
    }
}
