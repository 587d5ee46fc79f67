/*
 * Builds the logged-in user's menu tree from flat menu rows. GetMenuData loads the user's
 * permitted rows through a task opened on the session connection, merges extension menus into
 * them, then hands the table to GetMenus. GetMenus starts at parent id 0 and asks GetMenuTable for
 * each node's direct children, ordered by OrderID. Rows flagged IsRoot recurse to become branches,
 * and the other rows become clickable leaves. GetHelpMenu appends one fixed help-center row to a
 * menu table.
 */
using System;
using System.Data;
using D9.DogHelper;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Menu;
using D9.BLL.SysSet;
using D9.BLL.Extension;

namespace D9.BLL.Menu
{
    public class Menus
    {
        public static RootMenuNode GetMenuData()
        {
            // Acts as the parent for top-level rows, whose parid is 0.
            RootMenuNode root = new RootMenuNode();
            DataTable table = null;//权限菜单
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                table = new D9.DAL.Menu.MenuDAL(task).GetData(SessionManager.GetLoginUser().UserId);
                // The combined result replaces the table. It is built inside the using block, so
                // the task is still open.
                table = ExtBLL.CombineExtMenu(task, table);
            }
            // Runs after the task is disposed, working only on the in-memory table.
            GetMenus(table, 0, root);
            return root;
        }

        public static void GetMenus(DataTable table, int menuID, MenuNode parNode)
        {
            // A null table leaves the root without children, so an empty tree is returned.
            if (table == null)
            {
                return;
            }
            DataTable dt = GetMenuTable(table, menuID);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string captionName = row["Caption"].ToString();
                    // A positive IsRoot marks a branch whose children are looked up by its MenuID.
                    int isRoot = Convert.ToInt32(row["IsRoot"] ?? 0);
                    string menuName = row["MenuName"].ToString();
                    int id = Convert.ToInt32(row["MenuID"] ?? 0);
                    string url = row["WebURL"].ToString();
                    bool isGroup = Convert.ToBoolean(row["IsGroup"]);
                    MenuNode newChild = new MenuNode(captionName);
                    newChild.BeginGroup = isGroup;//是否是一个组
                    // Carries the row's identifying values on the node so the click handler can
                    // tell items apart.
                    newChild.Param = new { MenuName = menuName, WebURL = url, MenuID = id, Lvl = row["Lvl"], PageType = row["PageType"] };
                    parNode.AddChild(newChild);
                    if (isRoot > 0)
                    {
                        GetMenus(table, id, newChild);
                    }
                    else
                    {
                        // 只有子菜单才有处理事件
                        newChild.OnClick = "doMenuItemClick";
                    }
                }
            }
        }

        /// <summary>
        /// 客户端帮助内容
        /// 帮助中心节点
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        static DataTable GetHelpMenu(DataTable table)
        {
            // NewRow uses the table's schema, so the table must already contain every column
            // assigned below.
            DataRow row = table.NewRow();
            row["MenuID"] = 4999;
            row["MenuName"] = "LIMIT_HTLP";
            row["Caption"] = "帮助中心";
            // ParID 4000 makes GetMenus place this row under menu 4000.
            row["ParID"] = 4000;
            row["Lvl"] = 2;
            row["OrderID"] = 29;
            row["IsRoot"] = 0;
            row["HotKey"] = string.Empty;
            row["Stt"] = 1;
            row["WebURL"] = "";
            row["IsGroup"] = 0;
            table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// 抽取菜单
        /// </summary>
        /// <param name="table">菜单来源表</param>
        /// <param name="menuid"></param>
        /// <returns></returns>
        static DataTable GetMenuTable(DataTable table, int menuid)
        {
            // Clone copies only the schema, so newTable starts empty but accepts rows from the
            // source.
            DataTable newTable = table.Clone();
            // For menuid 0 the filter is "parid=0", which gives top-level rows in ascending
            // OrderID.
            foreach (DataRow dr in table.Select("parid=" + menuid, "OrderID"))
            {
                DataRow newRow = newTable.NewRow();
                foreach (DataColumn col in dr.Table.Columns)
                {
                    newRow[col.ColumnName] = dr[col.ColumnName];
                }
                newTable.Rows.Add(newRow);
            }
            return newTable;
        }
    }
}
