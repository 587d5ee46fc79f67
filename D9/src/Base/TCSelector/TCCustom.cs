/*
 * Prepares a selector page. After base initialization it puts several values into Context: the
 * dialog size, the incoming search text, a select-mode flag, the name of the parent type given by
 * ParID, and a paged grid source built from the same page parameters. The parent type name is read
 * through a short-lived Task on the session connection. BindLimit adds the add-permission flag
 * separately.
 */
using System.Web;
using Galbenia.Web.Script;
using System.Data;
using D9.Common;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using D9.Model;
using D9.DAL;
using D9.BLL;
using D9.BLL.Login;
using D9.Model.BaseInfo;
using D9.DAL.BaseInfo;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 供应商管理列表
    /// </summary>
    public class TCCustom : BasePageParent
    {
        /// <summary>
        /// 初始化后运行
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 600;
            // The page can open with no parameters. An empty HashObject keeps the key lookups
            // below working and gives the pager source something to copy.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            Context["Search"] = pageParams.ContainsKey(BaseInfoConst.SearchStr) ? pageParams.GetValue<string>(BaseInfoConst.SearchStr) : "";
            if (!pageParams.ContainsKey(BaseInfoConst.ShowSelect))
            {
                // Defaulting to "0" before the read on the next line means the indexer always
                // finds the key. Only the exact string "1" turns select mode on.
                pageParams[BaseInfoConst.ShowSelect] = "0";
            }
            Context[BaseInfoConst.ShowSelect] = pageParams[BaseInfoConst.ShowSelect].ToString() == "1";
            // With no ParID, 0 is passed to the type-name query.
            Context[TCCustomInfoNames.CustTypeName] = QueryCustTypeName(pageParams.ContainsKey(TCCustomInfoNames.ParID) ? pageParams.GetValue<int>(TCCustomInfoNames.ParID) : 0);
            Context[TCCustomInfoNames.GridData] = new TCCustomPagerSource(pageParams);
        }

        protected override int GetMenuId()
        {
            return 2522;
        }


        protected override void BindLimit()
        {
            base.BindLimit();
            // User ID 1 gets the add right without a limit check; every other user depends on
            // OperatorLimit.GetLimit.
            Context[TCCustomInfoNames.AddLimit] = SessionManager.UserID == 1 || OperatorLimit.GetLimit(1131810);
        }


        /// <summary>
        /// 查询父类型名称
        /// </summary>
        /// <returns></returns>
        private string QueryCustTypeName(int CustTypeID)
        {
            string name = string.Empty;
            // The using block disposes the Task as soon as the name is read, so the connection
            // lives only for this one query.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                name = new BaseCustomDAL(task).QueryCustTypeName(CustTypeID);
            }
            return name;
        }

    }
}
