/*
 * Runs a selector page over a paged grid. Initialize defaults select mode, reads the search text
 * and builds TCOperatorPagerSource from the page parameters. That source defaults the search,
 * stopped, admin and creator flags, converts the grid's row offset into a page number on each
 * DoQuery and reads the total from the cached result in DoSum. The AddList web method passes a
 * client list to TCOperatorBLL and returns its IResultData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using D9.BLL;
using D9.BLL.BaseInfo.TCSelector;
using D9.Common;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 业务员管理列表
    /// </summary>
    public class TCOperator : BasePageParent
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
            // The search text is read with the plain indexer and ToString rather than GetValue.
            Context[TCOperatorFieldNames.Search] = pageParams.ContainsKey(TCOperatorFieldNames.SearchStr) ? pageParams[TCOperatorFieldNames.SearchStr].ToString() : "";
            Context[TCOperatorFieldNames.GridData] = new TCOperatorPagerSource(pageParams);
            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 600;
        }

        protected override int GetMenuId()
        {
            //经销商模块业务员ID,2514报的是基本信息的菜单Id
            return 2514;
        }

        /// <summary>
        ///  业务员选择
        /// </summary>
        /// <param name="objList"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData AddList(IList objList)
        {
            // The list goes unchanged to the business layer, which produces the result.
            TCOperatorBLL bll = new TCOperatorBLL();
            return bll.AddList(objList);
        }

    }
    /// <summary>
    /// TCOperator 的摘要说明
    /// </summary>
    [Serializable]
    public class TCOperatorPagerSource : SpPagerDataSource
    {
        public TCOperatorPagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            // The caller must pass a non-null param; Initialize replaces a null pageParams before
            // building this source.
            param.CopyTo(queryParams);
            queryParams[BaseInfoConst.PageNo] = 1;
            queryParams[BaseInfoConst.PageSize] = 15;
            if (!queryParams.ContainsKey(TCOperatorFieldNames.SearchStr))
                queryParams[TCOperatorFieldNames.SearchStr] = "";
            if (!queryParams.ContainsKey(BaseInfoConst.ExactSearchStr))
                queryParams[BaseInfoConst.ExactSearchStr] = "";
            if (!queryParams.ContainsKey(BaseInfoConst.ShowStopped))
                queryParams[BaseInfoConst.ShowStopped] = false;
            // ShowAdmin and ShowCreator both default to false when the caller leaves them out.
            if (!queryParams.ContainsKey(TCOperatorFieldNames.ShowAdmin))
                queryParams[TCOperatorFieldNames.ShowAdmin] = false;
            if (!queryParams.ContainsKey(TCOperatorFieldNames.ShowCreator))
                queryParams[TCOperatorFieldNames.ShowCreator] = false;
        }
        /// <summary>
        /// Holds the last procedure result so DoSum can read its rowcount.
        /// </summary>
        private System.Data.DataTable table;

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            // For example, first=60 and count=20 give ceil(61/20)=4.
            int pageNo = (int)Math.Ceiling((decimal)(first + 1) / (decimal)count);
            queryParams[BaseInfoConst.PageSize] = count;
            queryParams[BaseInfoConst.PageNo] = pageNo;
            table = dbHelper.ExecuteProcedure("UP_BD_TCOperatorList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total is the first row's rowcount; an empty or null result gives 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }
    }
}
