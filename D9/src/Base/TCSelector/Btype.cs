/*
 * Runs a selector page whose grid pages through the stored procedure UP_BD_TCBtypeList. Initialize
 * puts dialog size, tree visibility, search text, the tree data for base type "B", five
 * custom-item captions and a TCBtypePagerSource into Context. The pager fills in its query
 * parameters. On its first DoQuery, if the caller set IsBill and gave no search text, it jumps to
 * the page and parent node the user last selected through TCBtypeBLL; later calls page by row
 * offset. DoSum reads the total from the table the last DoQuery stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;
using Galbenia.Web.Ajax;
using System.Data;
using D9.Interface.BLL;
using D9.BLL.SysSet;
using Galbenia.Task;
using D9.Common;
using D9.Interface.Model;
using D9.BLL.BaseInfo.TCSelector;

namespace D9.Base.TCSelector
{
    public class TCBtype : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 900;
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            if (!pageParams.ContainsKey("Type"))
            {
                pageParams["Type"] = 0;
            }
            // Type 1 hides the category tree, and any other Type shows it; Type defaults to 0
            // above, so the tree shows by default.
            bool Visible = pageParams.GetValue<int>("Type") == 1 ? true : false;//是否显示分类树

            Context["TreeVisible"] = !Visible;
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams.GetValue<string>("SearchStr") : "";

            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }
            // Only the exact text "1" gives true. The "0" default set above means the lookup never
            // hits a missing key.
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            // Loads the category tree for base type "B" and stores its CustomData. The cast throws
            // if the manager returns a different result type.
            Context["dataTableTree"] = ((IResultData<object, object>)BaseManager.CreateInstall<D9.Model.BaseInfo.TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("B")).CustomData;
            CustomSettings();
            Context["gridData"] = new TCBtypePagerSource(pageParams);
        }
        /// <summary>
        /// 设置往来单位的自定义
        /// </summary>
        private void CustomSettings()
        {
            BillUtils utils = new BillUtils();
            IHashObjectList PCustomData = utils.GetBTypeCustomItem();
            // Custom item ids 1 to 5 are read in turn. Single throws if any id is missing or
            // appears twice, so the custom-item list must hold exactly one row for each.
            for (int i = 1; i <= 5; i++)
            {
                IHashObject data = new HashObject();
                data = PCustomData.Single(r => Convert.ToInt32(r["CustItemID"]) == i);
                // This fills the Context keys CustName1 to CustName5 and ShowCustomItem1 to
                // ShowCustomItem5.
                Context["CustName" + i.ToString()] = data["CustItemName"];
                Context["ShowCustomItem" + i.ToString()] = data["IsShow"];
            }
        }
        /// <summary>
        /// Returns the child nodes of typeid under base type "B"; the result's Data is cast to a
        /// list of CustomNode.
        /// </summary>
        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid)
        {
            IHashObject param = new HashObject();
            param["typeid"] = typeid;
            param["basetype"] = "B";
            return (IList<CustomNode>)((IResultData<object, object>)BaseManager.CreateInstall<D9.Model.BaseInfo.TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(param)).Data;
        }


        protected override int GetMenuId()
        {
            return 2512;
        }

        /// <summary>
        /// Client-callable form of the pager's private lookup, keyed by the logged-in user's id.
        /// </summary>
        [WebMethod]
        public IHashObject GetLastSelectPage(int pageSize)
        {
            TCBtypeBLL btype = new TCBtypeBLL();
            return btype.GetLastSelectPage(SessionManager.GetLoginUser().UserId, pageSize);
        }
    }


    [Serializable]
    public class TCBtypePagerSource : SpPagerDataSource
    {
        private DataTable table;
        /// <summary>
        /// Starts as true, but the jump also needs the IsBill parameter. It is cleared after the
        /// first jump.
        /// </summary>
        private bool Islocation = true;//首次
        public TCBtypePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            param.CopyTo(queryParams);
            // ParID, PageNo and PageSize are always reset, whatever the caller passed; only the
            // keys below keep caller values.
            queryParams["ParID"] = 1;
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
            if (!queryParams.ContainsKey("Type"))
            {
                queryParams["Type"] = 0;//默认收支 1-往来单位
            }
            if (!queryParams.ContainsKey("showStopped"))
            {
                queryParams["showStopped"] = false;
            }

            // Always replaced with the logged-in user's id.
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            // IsBill defaults to false, so the jump to the last selection happens only when the
            // caller passes true.
            bool isBill = queryParams.GetValue<bool>("IsBill", false);
            IHashObject page = GetLastSelectPage(count);
            if (page == null)
                page = new HashObject();
            IHashObject pageRow = page;
            //加载到当前路径
            if (isBill && Islocation && IsNotSearch(queryParams) && pageRow.Count != 0)
            {
                queryParams["PageNo"] = pageRow.GetValue<int>("PageNo", 1);
                queryParams["ParID"] = GetLastSelectParID();
                Islocation = false;
            }
            else
            {
                // Converts the zero-based first row to a one-based page; for example, first 15
                // with count 15 gives 16/15, which rounds up to page 2. A count of 0 throws
                // DivideByZeroException.
                int no = (int)Math.Ceiling((double)((first + 1M) / count));
                queryParams["PageNo"] = no;
            }
            queryParams["PageSize"] = count;
            table = dbHelper.ExecuteProcedure("UP_BD_TCBtypeList", queryParams);
            return table;
        }


        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total is taken from the rowcount column of the first row; a null or empty
                // table gives 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }

        private IHashObject GetLastSelectPage(int count)
        {
            TCBtypeBLL btype = new TCBtypeBLL();
            return btype.GetLastSelectPage(SessionManager.GetLoginUser().UserId, count);
        }

        private int GetLastSelectParID()
        {
            TCBtypeBLL btype = new TCBtypeBLL();
            return btype.GetLastSelectParID(SessionManager.GetLoginUser().UserId);
        }

        /// <summary>
        /// 判断查询条件是否有值
        /// </summary>
        /// <param name="param"></param>
        private bool IsNotSearch(IHashObject param)
        {
            string search = param.GetValue<string>("SearchStr", string.Empty);
            string exactSearch = param.GetValue<string>("ExactSearchStr", string.Empty);
            // True only when both strings are null or empty; whitespace alone counts as a search.
            return string.IsNullOrEmpty(search) && string.IsNullOrEmpty(exactSearch);
        }
    }
}
