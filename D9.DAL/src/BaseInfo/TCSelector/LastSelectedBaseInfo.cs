using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 上次选择的基础资料 (OT_LastSelectedBaseInfo): the operator's last pick of a selector and the
    /// page of the selector list that holds it. BaseType numbers follow the bill pages' kinds:
    /// 1 往来单位, 2 职员, 3 部门, 4 仓库, 5 商品, 6 账户, 7 转入仓库, 8 转出仓库.
    /// </summary>
    internal static class LastSelectedBaseInfo
    {
        internal const int Btype = 1;
        internal const int Ptype = 5;
        internal const int Atype = 6;

        /// <summary>
        /// 某人最后选择的基础资料ID; 0 when nothing was recorded.
        /// </summary>
        internal static int GetLastSelectID(Task db, int operatorID, int baseType)
        {
            string sql = "SELECT BaseID FROM OT_LastSelectedBaseInfo WHERE OperatorID = @OperatorID AND BaseType = @BaseType";
            db.AddParameter("@OperatorID", operatorID);
            db.AddParameter("@BaseType", baseType);
            IHashObject row = db.SelectFirstRow(sql);
            return row != null ? row.GetValue<int>("BaseID", 0) : 0;
        }

        /// <summary>
        /// PageNo and RowID of lastID among the ordered sibling rows (1-based position; an ID not
        /// found counts as one past the last row), as the other selectors compute them.
        /// </summary>
        internal static IHashObject PageOf(DataTable siblings, string idField, int lastID, int pageSize)
        {
            int position = 1;
            foreach (DataRow row in siblings.Rows)
            {
                if (Convert.ToInt32(row[idField]) == lastID)
                {
                    break;
                }
                position++;
            }
            IHashObject result = new HashObject();
            result["PageNo"] = (position - 1) / pageSize + 1;
            result["RowID"] = (position - 1) % pageSize + 1;
            return result;
        }
    }
}
