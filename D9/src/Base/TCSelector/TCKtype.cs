/*
 * Runs a selector page with a type tree beside a paged grid. Initialize reads IsLimit, which
 * defaults to true, and queries the tree manager with base type "K"; the tree data goes into
 * Context next to a TCKtypePagerSource. GetChildData loads the children of one type node with the
 * same base type and flag. On the first bill query with no search text, the pager source restores
 * the page and parent last used by the operator for the given InOutType, both fetched through
 * TCKtypeBLL.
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
    /// 仓库出入库类型选择
    /// </summary>
    public class TCKtype : BasePageParent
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
            Context[TCKtypeFieldNames.Search] = pageParams.ContainsKey(TCKtypeFieldNames.SearchStr) ? pageParams.GetValue<string>(TCKtypeFieldNames.SearchStr) : "";
            Context[BaseInfoConst.DefaultHeight] = 400;
            Context[BaseInfoConst.DefaultWidth] = 800;
            // IsLimit defaults to true. The same value goes to the tree query and to Context, and
            // it reaches the pager source through pageParams, which defaults it to true as well.
            bool isLimit = pageParams.ContainsKey("IsLimit") ? pageParams.GetValue<bool>("IsLimit") : true;
            
            IHashObject obj=new HashObject();
            // "K" is the base type sent to the tree manager; GetChildData uses the same string, so
            // the tree and its children stay consistent.
            obj["baseType"] = "K";
            obj["IsLimit"] = isLimit;
            // Only the CustomData part of the tree query result is stored for the page.
            Context[TCKtypeFieldNames.DataTableTree] =
            BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).
                QueryData<IHashObject>(obj).CustomData;
            // Stored under the literal key "gridData" rather than a field-name constant.
            Context["gridData"] = new TCKtypePagerSource(pageParams);

            Context["IsLimit"] = isLimit;
        }

        /// <summary>
        /// 获取列表隐藏列子数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid,bool isLimit)
        {
            IHashObject param = new HashObject();
            param["typeid"] = typeid;
            param["basetype"] = "K";
            param["IsLimit"] = isLimit;
            // The result's Data is cast to IList<CustomNode>. The cast throws if the manager
            // returns any other type.
            return (IList<CustomNode>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(param).Data;
        }

        protected override int GetMenuId()
        {
            return 2515;
        }

        /// <summary>
        /// 仓库
        /// </summary>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetLastSelectPage(int pageSize, string inOutType)
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCKtypeBLL bll = new TCKtypeBLL();
            // Forwards the client's page size and in/out type together with the session operator.
            return bll.GetLastSelectPage(operatorId, pageSize, inOutType);
        }
    }
    /// <summary>
    /// TCKtype 的摘要说明
    /// </summary>
    [Serializable]
    public class TCKtypePagerSource : SpPagerDataSource
    {
        private System.Data.DataTable table;
        private bool Islocation = true;

        public TCKtypePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {

            param.CopyTo(queryParams);
            // ParID is reset to 1 whatever the caller passed; only the saved-position jump in
            // DoQuery changes it.
            queryParams[TCKtypeFieldNames.ParID] = 1;
            queryParams[BaseInfoConst.PageNo] = 1;
            queryParams[BaseInfoConst.PageSize] = 15;
            //由于许多地方调用BaseInfoCenter,所以这个参数需要统一起来.
            if (!queryParams.ContainsKey(BaseInfoConst.SearchStr))
                queryParams[BaseInfoConst.SearchStr] = "";
            if (!queryParams.ContainsKey(BaseInfoConst.ExactSearchStr))
                queryParams[BaseInfoConst.ExactSearchStr] = "";
            if (!queryParams.ContainsKey(BaseInfoConst.ShowStopped))
                queryParams[BaseInfoConst.ShowStopped] = false;
            if (!queryParams.ContainsKey("IsLimit"))
                queryParams["IsLimit"] = true;
            // The session user is sent as OperatorID so the procedure can filter by operator.
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;

        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;

            bool isBill = queryParams.GetValue<bool>(BaseInfoConst.IsBill, false);
            // InOutType defaults to the value of TCKtypeFieldNames.WhsID. It scopes both the saved
            // page and the saved parent.
            string inOutType = queryParams.GetValue<string>("InOutType", TCKtypeFieldNames.WhsID);
            
            IHashObject lastSelect = GetLastSelectPage(count, inOutType);
            if(lastSelect==null)
            {
                lastSelect = new HashObject();
            }
            // The jump happens at most once per source, because Islocation is cleared inside the
            // branch.
            if (isBill && Islocation && IsNotSearch(queryParams) && lastSelect.Count!=0)
            {
                queryParams[BaseInfoConst.PageNo] = lastSelect.GetValue<int>(BaseInfoConst.PageNo, 1);
                // Replaces the default parent 1 with the parent saved for this operator and in/out
                // type.
                queryParams[TCKtypeFieldNames.ParID] = GetLastSelectParID(inOutType);
                Islocation = false;
            }
            else
            {
                // For example, first=14 and count=15 give ceil(15/15)=1.
                int pageNo = (int)Math.Ceiling((decimal)(first + 1) / (decimal)count);
                queryParams[BaseInfoConst.PageNo] = pageNo;
            }
            queryParams[BaseInfoConst.PageSize] = count;
            table = dbHelper.ExecuteProcedure("UP_BD_TCKtypeList", queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // Returns the first row's rowcount, or 0 when the result is empty.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }

        private IHashObject GetLastSelectPage(int count, string inOutType)
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCKtypeBLL bll = new TCKtypeBLL();
            return bll.GetLastSelectPage(operatorId, count, inOutType);
        }

        private int GetLastSelectParID(string inOutType)
        {
            int operatorId = SessionManager.GetLoginUser().UserId;
            TCKtypeBLL bll = new TCKtypeBLL();
            // Reads the saved parent ID for the operator and inOutType.
            return bll.GetLastSelectParID(operatorId, inOutType);
        }

        private bool IsNotSearch(IHashObject param)
        {
            string serchStr = param.GetValue<string>(BaseInfoConst.SearchStr, string.Empty);
            string exaSerchStr = param.GetValue<string>(BaseInfoConst.ExactSearchStr, string.Empty);
            // True only when both search strings are null or empty.
            return string.IsNullOrEmpty(serchStr) && string.IsNullOrEmpty(exaSerchStr);
        }
    }
}
