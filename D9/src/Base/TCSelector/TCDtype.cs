/*
 * Runs a selector page whose paged grid can reopen at the position the operator last picked.
 * Initialize defaults select mode to "0" and ParID to "1", then hands the parameters to
 * TCDtypePagerSource. When the source is opened for a bill with no search text, its first DoQuery
 * loads the page number and parent ID stored for the current operator through TCDtypeBLL. Later
 * queries follow the grid's own offsets. Two web methods expose the parent lookup and the
 * last-page lookup to the client.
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
using D9.BLL.BaseInfo.TCSelector.TCDtypeBLL;
using D9.DAL.BaseInfo.TCSelector;
using Galbenia.Web.Ajax;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 配送区域选择管理
    /// </summary>
    public class TCDtype : BasePageParent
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
            // Defaults the parent to "1" when none is given, so the pager source receives a ParID
            // to send to the procedure.
            if (!pageParams.ContainsKey(TCDtypeFieldNames.ParID))
            {
                pageParams[TCDtypeFieldNames.ParID] = "1";
            }

            Context[BaseInfoConst.ShowSelect] = pageParams[BaseInfoConst.ShowSelect].ToString() == "1";
            Context[TCDtypeFieldNames.Search] = pageParams.ContainsKey(BaseInfoConst.SearchStr) ? pageParams.GetValue<string>(BaseInfoConst.SearchStr) : "";
            Context[TCDtypeFieldNames.GridData] = new TCDtypePagerSource(pageParams);
            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 600;
        }

        /// <summary>
        /// 获取配送区域父类型
        /// </summary>
        /// <returns></returns>
        [WebMethod,NeedSyncProxy]
        public int GetParID(int deptId)
        {
            // Returns whatever parent ID TCDtypeBLL finds for deptId.
            TCDtypeBLL bll = new TCDtypeBLL();
            return bll.GetParID(deptId);
        }

        protected override int GetMenuId()
        {
            return 2513;
        }

        /// <summary>
        /// 机构选择
        /// </summary>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetLastSelectPage(int pageSize)
        {
            // The lookup is keyed by the logged-in operator, not by any ID the client sends.
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCDtypeBLL bll = new TCDtypeBLL();
            return bll.GetLastSelectPage(operatorId, pageSize);
        }
    }
    [Serializable]
    public class TCDtypePagerSource : SpPagerDataSource
    {
        private System.Data.DataTable table;
        /// <summary>
        /// Stays true until the first jump to the saved position. Clearing it afterwards lets later
        /// paging follow the grid instead of jumping back again.
        /// </summary>
        private bool Islocation = true;

        public TCDtypePagerSource(IHashObject param)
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
            if (!queryParams.ContainsKey(TCDtypeFieldNames.IsOverLevel))
                queryParams[TCDtypeFieldNames.IsOverLevel] = 0;
            if (!queryParams.ContainsKey(BaseInfoConst.ShowStopped))
                queryParams[BaseInfoConst.ShowStopped] = false;
            // IsTree is true only when both search strings are empty. It is set once here, from
            // the constructor-time values.
            queryParams[BaseInfoConst.IsTree] = IsNotSearch(queryParams);
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            bool isBill = queryParams.GetValue<bool>(BaseInfoConst.IsBill, false);
            // The last-select lookup runs on every query, even when no jump happens. A null result
            // becomes an empty hash so that Count can be tested.
            IHashObject lastSelect = GetLastSelectPage(count);
            if (lastSelect == null)
            {
                lastSelect = new HashObject();
            }
            // The jump needs all four conditions: IsBill is set, no jump has happened yet, neither
            // search string has text, and a saved record exists. In that case the saved page and
            // parent replace the grid's offset; for example, a saved page 4 loads page 4 even when
            // first is 0.
            if (isBill && Islocation && IsNotSearch(queryParams) && lastSelect.Count!=0)
            {
                // If the saved record has no PageNo, page 1 is used.
                queryParams[BaseInfoConst.PageNo] = lastSelect.GetValue<int>(BaseInfoConst.PageNo,1);
                queryParams[BaseInfoConst.ParID] = GetLastSelectParID();
                Islocation = false;
            }
            else
            {
                // Normal path. For example, first=15 and count=15 give ceil(16/15)=2.
                int pageNo = (int)Math.Ceiling((decimal)(first + 1) / (decimal)count);
                queryParams[BaseInfoConst.PageNo] = pageNo;
            }
            queryParams[BaseInfoConst.PageSize] = count;
            // Copies the ParID value to a second key, BaseInfoConst.parID, so both keys carry the
            // same parent when the procedure runs.
            queryParams[BaseInfoConst.parID] = queryParams[BaseInfoConst.ParID];
            table = dbHelper.ExecuteProcedure("UP_BD_TCDtypeList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // Missing or empty results leave itemCount at 0; otherwise the first row's
                // rowcount is the total.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }

        private IHashObject GetLastSelectPage(int count)
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCDtypeBLL bll = new TCDtypeBLL();
            return bll.GetLastSelectPage(operatorId, count);
        }

        private int GetLastSelectParID()
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCDtypeBLL bll = new TCDtypeBLL();
            return bll.GetLastSelectParID(operatorId);
        }

        private bool IsNotSearch(IHashObject param)
        {
            // Returns true only when both the fuzzy and the exact search strings are null or
            // empty.
            string serchStr = param.GetValue<string>(BaseInfoConst.SearchStr, string.Empty);
            string exaSerchStr = param.GetValue<string>(BaseInfoConst.ExactSearchStr, string.Empty);
            return string.IsNullOrEmpty(serchStr) && string.IsNullOrEmpty(exaSerchStr);
        }
    }
}
