/*
 * Links optional extension assemblies into the D9 web app. It registers the first configured
 * extension with the StructureMap scanner and reads an ExtBillType field off bills. It also syncs
 * each extension's menu and permission XML into the *_Ext tables, and merges those tables into the
 * menu DataTable shown to the current user. GetExtMenu walks the galbenia.web PathMap, parses each
 * extension's Menu and Limit XML, writes each valid node and its permission rows in a transaction
 * of its own, then purges ext rows whose MenuID is not in the collected list. CombineExtMenu
 * overlays ext rows onto the caller's base menu table, pulls in missing parents and drops empty
 * roots. It then refreshes the MenuData cache and, when ext-only menus exist, reloads the login
 * user's limits through SessionManager. Loaded extension assemblies are shared through a
 * synchronized static cache keyed by DLL path.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Web.Configuration;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Configuration;
using StructureMap.Graph;
using StructureMap.Graph.Scanning;
using D9.Model;
using D9.Interface.Model;
using D9.DAL.Login;

namespace D9.BLL.Extension
{
    /// <summary>
    /// All members are static, so every request shares the assembly cache and the SQL and path
    /// strings below.
    /// </summary>
    public class ExtBLL
    {
        #region 注册D9扩展的Assembly
        /// <summary>
        /// 注册D9扩展的程序集，用于扩展ioc
        /// </summary>
        public static void RegistD9Ext(IAssemblyScanner scanncer)
        {
            // Only the first PathMap entry is considered, and null comes back when its DLL isn't
            // found beside this assembly, so nothing is scanned then.
            string extName = GetD9ExtName();
            if (extName != null)
            {
                // The scanner is given the assembly name, not the Assembly object held in the
                // cache.
                scanncer.Assembly(extName);
            }
        }
        #endregion

        #region 扩展单据类型
        /// <summary>
        /// 返回单据的扩展单据类型
        /// </summary>
        public static int GetExtBillType<TModel>(TModel bill) where TModel : D9.Interface.Model.IModel
        {
            int extBillType = 0;
            // GetField without binding flags finds only public fields, and it looks on the runtime
            // type, so a field declared on the concrete bill class counts.
            FieldInfo field = bill.GetType().GetField("ExtBillType");
            if (field != null)
            {
                object value = field.GetValue(bill);
                if (value != null)
                {
                    // Convert.ToInt32 accepts any IConvertible value; for example a short 3 or an
                    // enum member whose value is 3 both give 3.
                    return Convert.ToInt32(value);
                }
            }
            // 0 covers both a missing field and a field whose value is null.
            return extBillType;
        }
        #endregion

        #region 合并菜单
        /// <summary>
        /// 菜单节点枚举
        /// </summary>
        private enum MenuType
        {
            /// <summary>
            /// Parsed case-sensitively from a node's menutype element by Enum.TryParse. root sets
            /// IsRoot to 1, bill and the other members choose which permission rows
            /// OperateMenuAndJur writes, and none is what a failed parse leaves.
            /// </summary>
            none,
            root,
            bill,
            report,
            other
        }
        
        /// <summary>
        /// 菜单节点配置
        /// </summary>
        private static string[,] nodeCfg = new string[,] 
        { 
            { "menuid", "int", "MenuID" },
            { "caption", "string", "Caption" },
            { "weburl", "string", "WebURL" },
            { "parid", "int", "ParID" },
            { "orderid", "int", "OrderID" },
            { "menutype", "menutype", "IsRoot" },
            { "pagetype", "pagetype", "PageType" }
        };

        /// <summary>
        /// 缓存程序集,避免多次加载同一个dll
        /// </summary>
        private static readonly Hashtable assemblyCache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// The D9Ext add-on reads these two files directly; other add-ons read "{Name}_Menu.xml" and
        /// "{Name}_Limit.xml" in the same folder.
        /// </summary>
        private static string menuPath ="~/bin/SysCfgXml/Menu.xml";
        /// <summary>
        /// Used for the Limit XML, whose limitNode entries GetOtherJur turns into extra permission
        /// rows.
        /// </summary>
        private static string limitPath = "~/bin/SysCfgXml/Limit.xml";
        
        #region sql
            private static string queryD9MenuSql = @"SELECT MenuID, MenuName, Caption, ParID, Lvl, OrderID, IsRoot, HotKey, Stt, WebURL, IsGroup FROM dbo.SS_WebMenu WHERE MenuID = @MenuID";
            private static string queryCountSql = @"SELECT COUNT(1) FROM dbo.SS_WebMenu_Ext WHERE MenuID = @MenuID AND Stt = 1";
            /// <summary>
            /// Admins get every active ext menu whose extension row is also active, with no role
            /// filtering.
            /// </summary>
            private static string queryMenuForAdminSql = @"SELECT m.MenuID, m.MenuName, m.Caption, m.ParID, m.Lvl, m.OrderID, m.IsRoot, m.HotKey, m.Stt, m.WebURL, m.IsGroup, m.PageType, e.ExtName
                                                       FROM dbo.SS_WebMenu_Ext m INNER JOIN dbo.OT_Ext e ON m.ExtID = e.ExtID WHERE m.Stt = 1 AND e.Stt = 1";
            /// <summary>
            /// For ordinary users, data collects jurisdictions granted with opp = 1 by the user's
            /// active roles. MenuLimits keeps those whose ID ends in 10 and whose type isn't 99.
            /// MenuData unions the matching active menus with every active ext root. The '%10'
            /// filter matches the base + 10 rows that operateBaseJurSql writes.
            /// </summary>
            private static string queryMenuForUserSql = @";WITH data AS (SELECT sj.jurID, max(sj.opp) as opp FROM SS_Role_Jur_Ext sj INNER JOIN SS_Oper_Role so ON sj.RoleID = so.RoleID
			                                                             WHERE so.OperID = @UserID AND so.Stt = 1 AND sj.opp=1 GROUP by sj.JurID), 
                                                       MenuLimits AS (SELECT d.jurID, d.opp, sjur.MenuID FROM data d INNER JOIN SS_Jurisdiction_Ext sjur ON d.JurID = sjur.JurID WHERE d.JurID like '%10' AND sjur.JurTypeID <> 99),
                                                       MenuData AS (SELECT DISTINCT menu.* FROM SS_WebMenu_Ext menu INNER JOIN MenuLimits lim ON menu.MenuID = lim.MenuID WHERE menu.Stt = 1 
                                                                    UNION ALL (SELECT DISTINCT * FROM SS_WebMenu_Ext WHERE IsRoot = 1 AND Stt = 1))
                                                       SELECT m.MenuID, m.MenuName, m.Caption, m.ParID, m.Lvl, m.OrderID, m.IsRoot, m.HotKey, m.Stt, m.WebURL, m.IsGroup, m.PageType, e.ExtName FROM MenuData m INNER JOIN dbo.OT_Ext e ON m.ExtID = e.ExtID WHERE e.Stt = 1";
            /// <summary>
            /// Ext rows that also exist in the base menu table; OperateReplaceMenu uses them to
            /// overwrite those base rows for non-admin users.
            /// </summary>
            private static string queryReMenuForUserSql = "SELECT m.MenuID, m.MenuName, m.Caption, m.ParID, m.Lvl, m.OrderID, m.IsRoot, m.HotKey, m.Stt, m.WebURL, m.IsGroup, m.PageType, e.ExtName FROM SS_WebMenu_Ext m INNER JOIN dbo.SS_WebMenu om ON m.MenuID = om.MenuID INNER JOIN dbo.OT_Ext e ON m.ExtID = e.ExtID WHERE e.Stt = 1 AND e.Stt = 1 AND m.Stt = 1 ";
            private static string queryMenuParamSql = " AND EXISTS (SELECT 1 FROM dbo.SS_WebMenu im WHERE im.MenuID = m.MenuID AND im.Stt = 1 AND im.IsRoot = 0) ";
        #endregion

        /// <summary>
        /// 合并扩展菜单
        /// </summary>
        public static DataTable CombineExtMenu(Task task, DataTable dt)
        {
            // PageType is added before any ext row is copied, because the copy loops below read
            // every dt column from the ext row, and the ext queries return PageType.
            dt.Columns.Add("PageType", typeof(string), "");
            // @UserID is referenced only by the user query; the admin query does not use it.
            task.AddParameter("@UserID", SessionManager.UserID);
            var menusql = SessionManager.IsAdmin ? queryMenuForAdminSql : queryMenuForUserSql;
            var extDt = task.ExecuteSQL(menusql);
            // userHasMenu also tells SetCacheForMenu whether the ExtName column exists, since that
            // column is added only in this branch.
            bool userHasMenu = extDt != null && extDt.Rows.Count > 0;
            if (userHasMenu)
            {
                // ExtName is added after PageType; new rows are added by position below, so dt's
                // column order must line up with the ext query's select list.
                dt.Columns.Add(new DataColumn("ExtName", typeof(string), ""));
                foreach (DataRow row in extDt.Rows)
                {
                    string webURL = row["WebURL"].ToString();
                    if (!string.IsNullOrWhiteSpace(webURL))
                    {
                        // Prefixes the extension name with a backslash; for example ExtName Shop
                        // and WebURL order/list.aspx become Shop\order/list.aspx. An empty URL
                        // stays empty.
                        row["WebURL"] = row["ExtName"] + @"\" + webURL;
                    }
                    int menuId = Convert.ToInt32(row["MenuID"]);
                    // MenuID is an int here, so the filter string needs no quoting.
                    var select = dt.Select("MenuID=" + menuId);
                    if (select != null && select.Length > 0)
                    {
                        // An ext row with the same MenuID overwrites the base row column by
                        // column, keeping that DataRow in place.
                        foreach (DataColumn column in dt.Columns)
                        {
                            select[0][column.ColumnName] = row[column.ColumnName];
                        }
                    }
                    else
                    {
                        // A new ext menu whose parent isn't in dt yet first gets its parent chain
                        // pulled from the base menu table.
                        int parID = Convert.ToInt32(row["ParID"]);
                        var selectParID = dt.Select("MenuID=" + parID);
                        if (selectParID == null || selectParID.Length == 0)
                        {
                            AddParMenuForExt(task, parID, ref dt);
                        }
                        // ItemArray values are placed by position, so this row fills dt's columns
                        // in order.
                        dt.Rows.Add(row.ItemArray);
                    }
                }
                // Drops roots left with no non-root descendant, such as an ext root with no
                // permitted child under it, and re-sorts the result by MenuID, OrderID.
                dt = DeleteRootWithoutChild(dt);
            }
            // Runs even when the user has no ext menus; both helpers may replace dt through the
            // ref parameter.
            OperateReplaceMenu(task, ref dt);
            OperateOSMgtMenu(ref dt);
            // The cache is built from the final table, so it reflects the removals above.
            SetCacheForMenu(dt, userHasMenu);
            // When any active non-root ext menu has no base counterpart, the login user is flagged
            // HasExt and given limits that include ext permissions, written back with
            // ChangeLoginUser.
            if (task.ExecuteIntSQL(queryExtExistsSql) > 0)
            {
                var loginuser = SessionManager.GetLoginUser();
                loginuser.HasExt = true;
                LoginDAL dal = new LoginDAL(task);
                loginuser.Limit = dal.GetOperLimitWithExt(loginuser.UserId);
                SessionManager.ChangeLoginUser(loginuser);
            }
            return dt;
        }

        /// <summary>
        /// 菜单扩展表
        /// </summary>
        #region sql
            private static string queryExtExistsSql = @"SELECT COUNT(1) FROM dbo.SS_WebMenu_Ext m INNER JOIN dbo.OT_Ext e ON m.ExtID = e.ExtID
                                                       WHERE m.Stt = 1 AND e.Stt = 1 AND m.IsRoot = 0 AND NOT EXISTS (SELECT 1 FROM dbo.SS_WebMenu menu WHERE menu.MenuID = m.MenuID) ";
            /// <summary>
            /// Counts active non-root ext menus; OperateReplaceMenu skips its query when this is 0.
            /// </summary>
            private static string queryExistsSql = "SELECT COUNT(1) FROM dbo.SS_WebMenu_Ext m INNER JOIN dbo.OT_Ext e ON m.ExtID = e.ExtID WHERE m.Stt = 1 AND e.Stt = 1 AND m.IsRoot = 0 ";
        #endregion

        /// <summary>
        /// 替换增加扩展时权限表、单据类型表生成的菜单
        /// </summary>
        private static void OperateReplaceMenu(Task task, ref DataTable dt)
        {
            // Admins already received every ext row from queryMenuForAdminSql, so only non-admins
            // need this replacement pass.
            if (!SessionManager.IsAdmin)
            {
                if (task.ExecuteIntSQL(queryExistsSql) > 0)
                {
                    DataTable extDt = task.ExecuteSQL(queryReMenuForUserSql);
                    if (extDt != null && extDt.Rows.Count > 0)
                    {
                        foreach (DataRow row in extDt.Rows)
                        {
                            string webURL = row["WebURL"].ToString();
                            if (!string.IsNullOrWhiteSpace(webURL))
                            {
                                row["WebURL"] = row["ExtName"] + @"\" + webURL;
                            }
                            int menuId = Convert.ToInt32(row["MenuID"]);
                            // Only rows already in dt are overwritten; an ext row with no match is
                            // not added, so this pass never adds menus the table lacks.
                            var select = dt.Select("MenuID=" + menuId);
                            if (select != null && select.Length > 0)
                            {
                                // When dt has no ExtName column, because the user had no ext
                                // menus, only the shared columns are copied, the prefixed WebURL
                                // among them.
                                foreach (DataColumn column in dt.Columns)
                                {
                                    select[0][column.ColumnName] = row[column.ColumnName];
                                }
                            }
                        }
                        DataView dv = dt.DefaultView;
                        dv.Sort = "MenuID, OrderID";
                        // ToTable returns a new table, which the ref parameter carries back to
                        // CombineExtMenu.
                        dt = dv.ToTable();
                    }
                }
            }
        }

        /// <summary>
        /// 电商平台菜单处理
        /// </summary>
        private static void OperateOSMgtMenu(ref DataTable dt)
        {
            // When no e-shop company is bound, MenuID 4500 and every row with ParID from 4500 up
            // to 4999 are removed; for example ParID 4520 goes while ParID 5000 stays.
            if (!OSMgt.EShopZT.IsBindCompany())
            {
                // Rows are removed from a copy and found there by MenuID, so the array returned by
                // dt.Select stays valid during the loop.
                var delDt = dt.Copy();
                DataRow[] delRow = dt.Select(@"(ParID >= 4500 AND ParID < 5000) OR MenuID = 4500");
                if (delRow != null && delRow.Length != 0)
                {
                    foreach (DataRow row in delRow)
                    {
                        DataRow[] selRoRow = delDt.Select("MenuID=" + row["MenuID"]);
                        if (selRoRow != null && selRoRow.Length != 0)
                        {
                            delDt.Rows.Remove(selRoRow[0]);
                        }
                    }
                }
                // dt is only reassigned here, so when a company is bound the table is left as it
                // was.
                dt = delDt;
            }
        }

        /// <summary>
        /// 设置菜单缓存
        /// </summary>
        private static void SetCacheForMenu(DataTable dt, bool isContainExt)
        {
            // Only non-root rows are cached, each as MenuID, ExtName and WebURL; ExtName is blank
            // when the table has no ExtName column.
            IHashObjectList data = new HashObjectList();
            foreach (DataRow item in dt.Rows)
            {
                if (Convert.ToInt32(item["IsRoot"]) == 0)
                {
                    IHashObject hs = new HashObject();
                    hs["MenuID"] = item["MenuID"];
                    hs["ExtName"] = isContainExt ? item["ExtName"] : string.Empty;
                    hs["WebURL"] = item["WebURL"];
                    data.Add(hs);
                }
            }
            // The whole list is rebuilt from scratch on each merge before being handed to
            // MenuData.
            MenuData.SetData(data);
        }

        /// <summary>
        /// 删除没有子节点的根节点
        /// </summary>
        private static DataTable DeleteRootWithoutChild(DataTable dt)
        {
            // Deletes go to a copy while dt is enumerated, since removing rows from dt inside its
            // own foreach would break the enumeration.
            DataTable delTable = dt.Copy();
            // rootTable holds every ancestor of any non-root row, so a root missing from it has no
            // menu beneath it.
            DataTable rootTable = GetAllRoot(dt);
            foreach (DataRow row in dt.Rows)
            {
                // Only rows with IsRoot = 1 can be deleted; non-root rows without children stay.
                if (Convert.ToInt32(row["IsRoot"]) == 1)
                {
                    int menuID = Convert.ToInt32(row["MenuID"]);
                    var selectRoot = rootTable.Select("MenuID=" + menuID);
                    if (selectRoot == null || selectRoot.Length == 0)
                    {
                        var selectDel = delTable.Select("MenuID=" + menuID);
                        if (selectDel != null && selectDel.Length != 0)
                        {
                            delTable.Rows.Remove(selectDel[0]);
                        }
                    }
                }
            }
            DataView dv = delTable.DefaultView; 
            dv.Sort = "MenuID, OrderID";
            delTable = dv.ToTable();
            return delTable;
        }

        /// <summary>
        /// 返回所有根节点
        /// </summary>
        private static DataTable GetAllRoot(DataTable dt)
        {
            // Starts from every non-root row and walks up through ParID.
            DataRow[] rows = dt.Select("IsRoot=0");
            // Clone copies only the schema, so resDt starts empty with dt's columns.
            DataTable resDt = dt.Clone();
            if (rows != null)
            {
                foreach (DataRow row in rows)
                {
                    // Example: non-root row 8001 with ParID 8100, where 8100 has ParID 8000 and
                    // 8000 has ParID 0, puts 8100 and 8000 into resDt.
                    AddRoot(Convert.ToInt32(row["ParID"]), dt, ref resDt );
                }
            }
            return resDt;
        }

        /// <summary>
        /// Adds the row with this MenuID to dtRoot and recurses on its ParID until it reaches 0. A
        /// MenuID already in dtRoot ends the walk, which stops repeated walks for siblings and any
        /// ParID loop.
        /// </summary>
        private static void AddRoot(int MenuID, DataTable dt, ref DataTable dtRoot )
        {
            var select = dt.Select("MenuID=" + MenuID);
            if (select != null)
            {
                foreach (DataRow row in select)
                {
                    var selectRoot = dtRoot.Select("MenuID=" + MenuID);
                    if (selectRoot == null || selectRoot.Length == 0)
                    {
                        dtRoot.Rows.Add(row.ItemArray);
                        int parID = Convert.ToInt32(row["ParID"]);
                        // ParID 0 marks a top-level node.
                        if (parID != 0)
                        {
                            AddRoot(parID, dt, ref dtRoot);
                        }
                    }
                }
            }
        }

        #region sql
            /// <summary>
            /// Updates an existing ext row. Otherwise it inserts only when the node has MenuID 8000
            /// or above, or matches a non-root base menu with the same ParID, and its parent is
            /// 8000 or above, 0, or a base root. E.g. MenuID 8105 under ParID 0 is inserted; MenuID
            /// 2001 under 2000 only if the base table has 2001 as a non-root row under 2000.
            /// </summary>
            private static string operateMenuSql = @" IF EXISTS(SELECT 1 FROM dbo.SS_WebMenu_Ext WHERE MenuID = @MenuID)
                                                      UPDATE dbo.SS_WebMenu_Ext SET Caption = @Caption, ParID = @ParID, OrderID = @OrderID, WebURL = @WebURL, ExtType = @ExtType, ExtID = @ExtID, IsRoot = @IsRoot, PageType = @PageType WHERE MenuID = @MenuID
                                                  ELSE
                                                      BEGIN
                                                        IF (@MenuID >= 8000 OR EXISTS(SELECT 1 FROM dbo.SS_WebMenu WHERE MenuID = @MenuID AND ParID = @ParID AND IsRoot = 0)) AND (@ParID >= 8000 OR @ParID = 0 OR EXISTS(SELECT 1 FROM dbo.SS_WebMenu WHERE MenuID = @ParID AND IsRoot = 1))
                                                            INSERT INTO dbo.SS_WebMenu_Ext(MenuID, Caption, ParID, IsRoot, OrderID, WebURL, ExtType, ExtID, PageType) VALUES(@MenuID, @Caption, @ParID, @IsRoot, @OrderID, @WebURL, @ExtType, @ExtID, @PageType)
                                                      END";
            //如果是根节点,需要增加2/3层权限节点,其他情况先删除第2层、第3节点  增加第三种节点 8120000,第二种需要增加编辑过帐权限节点
            private static string operateBaseJurSql = @" IF NOT EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction WHERE MenuID = @MenuID)
                                                         BEGIN
                                                             IF EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurID > @StartJurID AND JurID < @EndJurID)
                                                                UPDATE dbo.SS_Jurisdiction_Ext SET JurName = @Caption + SUBSTRING(JurName, LEN(JurName)-1, 2), ExtID = @ExtID WHERE MenuID = @MenuID AND JurTypeID <> 99
                                                             ELSE
                                                                BEGIN
                                                                    IF EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID)
                                                                        DELETE FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurTypeID <> 99
                                                                    DECLARE @MaxJurID INT, @PrintEnd INT = 11;
                                                                    SELECT @MaxJurID = MAX(JurID) FROM dbo.SS_Jurisdiction_Ext WHERE JurID > @StartJurID AND JurID < @EndJurID
                                                                    IF @MaxJurID IS NULL
                                                                        SET @MaxJurID = @StartJurID + 100
                                                                    ELSE
                                                                        SET @MaxJurID = CAST(SUBSTRING(CAST(@MaxJurID AS VARCHAR(20)), 1, LEN(@MaxJurID)-2) AS INT)*100 + 100
                                                                    IF @StartJurID = 8110000
                                                                        BEGIN
                                                                            SET @PrintEnd = 14
                                                                            INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID + 11,@Caption + '编辑',@MenuID,2,@ExtID);
                                                                            INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID + 12,@Caption + '保存',@MenuID,19,@ExtID);
                                                                            INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID + 13,@Caption + '过账',@MenuID,12,@ExtID);
                                                                        END
                                                                    INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID + 10,@Caption + '查看',@MenuID,1,@ExtID);
                                                                    INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID + @PrintEnd,@Caption + '打印',@MenuID,6,@ExtID);
                                                                END
                                                          END
                                                    ELSE
                                                        BEGIN
                                                            IF EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID)
                                                                DELETE FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurTypeID <> 99
                                                        END";
            private static string operateOtherJurSql = @"IF NOT EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurName = @JurName)
                                                        BEGIN
                                                            DECLARE @MaxJurID INT
                                                            SELECT @MaxJurID = ISNULL(MAX(JurID),8130010)+100 FROM dbo.SS_Jurisdiction_Ext WHERE JurID > 8130010
                                                            INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID,@JurName,@MenuID,99,@ExtID)
                                                        END";
            /// <summary>
            /// When the base table has no permission for the menu, it clears old non-99 ext rows if
            /// any of its ext JurIDs is below 8130010. It then inserts or renames a single type-1
            /// row, using the same ID scheme as operateOtherJurSql. When base permissions exist,
            /// the menu's non-99 ext rows are dropped instead.
            /// </summary>
            private static string operateOtherPageJurSql = @"IF NOT EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction WHERE MenuID = @MenuID)
                                                            BEGIN
                                                                 IF EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurID < 8130010)
                                                                     DELETE FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurTypeID <> 99
                                                                 IF NOT EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurTypeID = 1)
                                                                     BEGIN
                                                                         DECLARE @MaxJurID INT
                                                                         SELECT @MaxJurID = ISNULL(MAX(JurID),8130010)+100 FROM dbo.SS_Jurisdiction_Ext WHERE JurID > 8130010
                                                                         INSERT INTO dbo.SS_Jurisdiction_Ext (JurID,JurName,MenuID,JurTypeID,ExtID) values (@MaxJurID,@JurName,@MenuID,1,@ExtID)
                                                                     END
                                                                 ELSE
                                                                     UPDATE dbo.SS_Jurisdiction_Ext SET JurName = @JurName, ExtID = @ExtID WHERE MenuID = @MenuID AND JurTypeID = 1 
                                                            END
                                                         ELSE
                                                            BEGIN
                                                                IF EXISTS(SELECT 1 FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID)
                                                                     DELETE FROM dbo.SS_Jurisdiction_Ext WHERE MenuID = @MenuID AND JurTypeID <> 99
                                                            END";
            private static string operateExtSql = @"IF NOT EXISTS(SELECT 1 FROM dbo.OT_Ext WHERE ExtName = @ExtName)
                                                    BEGIN
                                                        DECLARE @MaxExtID INT
                                                        SELECT @MaxExtID = ISNULL(MAX(ExtID),0) + 1 FROM dbo.OT_Ext
                                                        INSERT INTO dbo.OT_Ext(ExtID,ExtName)VALUES(@MaxExtID,@ExtName)
                                                    END
                                                SELECT ExtID FROM dbo.OT_Ext WHERE ExtName = @ExtName";
            private static string deleteMenuSql = @"IF OBJECT_ID('tempdb..#MenuIDList', 'U') IS NOT NULL
                                                    DROP TABLE #MenuIDList
                                                 SELECT * INTO #MenuIDList FROM dbo.UF_OT_Split_Int(@MenuIDStr, ',') 
                                                 DELETE m FROM dbo.SS_WebMenu_Ext m WHERE NOT EXISTS(SELECT 1 FROM #MenuIDList tmp WHERE tmp.typeid = m.MenuID)
                                                 DELETE e FROM dbo.OT_Ext e WHERE NOT EXISTS(SELECT 1 FROM dbo.SS_WebMenu_Ext m WHERE m.ExtID = e.ExtID)
                                                 DELETE jur FROM dbo.SS_Jurisdiction_Ext jur WHERE NOT EXISTS(SELECT 1 FROM #MenuIDList tmp WHERE tmp.typeid = jur.MenuID)
                                                 DELETE r1 FROM dbo.SS_Role_Jur_Ext r1 WHERE NOT EXISTS (SELECT 1 FROM dbo.SS_Jurisdiction_Ext j1 WHERE r1.JurID = j1.JurID)";
        #endregion
        /// <summary>
        /// 在菜单扩展表增加父节点
        /// </summary>
        private static void AddParMenuForExt(Task task, int parID, ref DataTable dt)
        {
            task.AddParameter("@MenuID", parID);
            var row = task.ExecuteFirstRowSQL(queryD9MenuSql);
            // When the base table has no such row, nothing is added and the walk ends.
            if (row != null)
            {
                // Values are placed by position: the query's 11 columns fill dt's first columns,
                // and the remaining columns get their defaults.
                dt.Rows.Add(row.ItemArray);
                int grandParID = Convert.ToInt32(row["ParID"]);
                if (grandParID != 0)
                {
                    // The grandparent is fetched only if missing, so the chain stops at the first
                    // ancestor already in dt.
                    var select = dt.Select("MenuID=" + grandParID);
                    if (select == null || select.Length == 0)
                    {
                        AddParMenuForExt(task, grandParID, ref dt);
                    }
                }
            }
        }
        #endregion

        #region 维护菜单
        /// <summary>
        /// 维护扩展菜单
        /// </summary>
        internal static void GetExtMenu()
        {
            // Entries whose DLL isn't in the bin folder are skipped entirely, so none of their
            // MenuIDs enter the list and the purge below deletes their ext menus.
            GalbeniaWebSection config = (GalbeniaWebSection)WebConfigurationManager.GetSection("galbenia.web");
            PathCollection pathCol = config.PathMap;
            if (pathCol != null && pathCol.Count > 0)
            {
                IHashObjectList extList = new HashObjectList();
                // One Task is shared by every node and by the final purge.
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    StringBuilder menuIDStr = new StringBuilder();
                    foreach (PathInfo pathInfo in pathCol)
                    {
                        //扩展是否存在
                        if (GetRescourceAssembly(pathInfo.Assembly) != null)
                        {
                            // Each node is committed in its own transaction. Nodes that are stored,
                            // or whose store fails, add their MenuID to menuIDStr.
                            OperateMenuNode(task, pathInfo, ref menuIDStr);
                        }
                    }
                    // The purge runs in its own transaction after all nodes; a failure rolls it
                    // back and the exception goes no further, leaving the rows in place.
                    task.BeginTransaction();
                    try
                    {
                        task.AddParameter("@MenuIDStr", menuIDStr.ToString());
                        task.ExecuteNonQuerySQL(deleteMenuSql);
                        task.CommitTransaction();
                    }
                    catch (Exception)
                    {
                        task.RollbackTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// 获取扩展节点
        /// </summary>
        private static void OperateMenuNode(Task task, PathInfo path, ref StringBuilder str)
        {
            // Type 1 selects the Menu XML and 2 the Limit XML. A missing Menu file returns null,
            // and the extension is then skipped without getting an ExtID.
            XmlNodeList menuNodeList = GetXml(path, 1);
            if (menuNodeList != null && menuNodeList.Count > 0)
            {
                // Limit entries are grouped by MenuID text before any node is written.
                IHashObject data = GetOtherJur(GetXml(path, 2));
                task.AddParameter("@ExtName", path.Assembly);
                // operateExtSql creates the extension row if needed and returns its ExtID in the
                // same call.
                int extID = task.ExecuteIntSQL(operateExtSql);
                // D9Ext nodes get ExtType 2, and nodes of any other extension get ExtType 3.
                int jurStartNum = path.Assembly == "D9Ext" ? 2 : 3;
                foreach (XmlNode node in menuNodeList)
                {
                    IHashObject nodeValue = new HashObject();
                    MenuType type = MenuType.none;
                    // nodeCfg has 7 rows of element name, value kind and hash key; its Length is
                    // 21, so this runs 7 times. Every key is set, to null when the element is
                    // missing or can't be parsed, which IsValidMenu then rejects.
                    for (int i = 0; i < nodeCfg.Length / 3; i++)
                    {
                        object value = null;
                        XmlNodeList tmpList = node.SelectNodes(nodeCfg[i, 0]);
                        XmlNode tmp = (tmpList != null && tmpList.Count > 0) ? tmpList[0] : null;
                        // pagetype is handled even without an element, so PageType is never null.
                        if (tmp != null || nodeCfg[i, 1] == "pagetype")
                        {
                            string tmpValue = tmp != null ? tmp.InnerText.Trim() : string.Empty;
                            switch (nodeCfg[i, 1])
                            {
                                case "int":
                                    int intValue;
                                    if (int.TryParse(tmpValue, out intValue))
                                    {
                                        value = intValue;
                                    }
                                    break;
                                case "string":
                                    // weburl keeps an empty string, so a present but empty weburl
                                    // element passes here; caption must be non-blank.
                                    if (nodeCfg[i, 0] == "weburl" || !string.IsNullOrWhiteSpace(tmpValue))
                                    {
                                        value = tmpValue;
                                    }
                                    break;
                                case "menutype":
                                    // type keeps the parsed member for OperateMenuAndJur; a failed
                                    // parse leaves it at none and value null.
                                    if (Enum.TryParse<MenuType>(tmpValue, out type))
                                    {
                                        value = (type == MenuType.root ? 1 : 0);
                                    }
                                    break;
                                case "pagetype":
                                    // Only the exact text modal gives 2; any other text, or no
                                    // element, gives 1.
                                    value = (tmpValue == "modal" ? 2 : 1);
                                    break;
                            }
                        }
                        nodeValue[nodeCfg[i, 2]] = value;
                    }
                    // ExtID and ExtType are added only after validation, so IsValidMenu never sees
                    // them.
                    if (IsValidMenu(nodeValue))
                    {
                        nodeValue["ExtID"] = extID;
                        nodeValue["ExtType"] = jurStartNum;
                        OperateMenuAndJur(task, nodeValue, type, data, ref str);
                    }
                }
            }
        }

        /// <summary>
        /// 操作节点与权限数据
        /// </summary>
        private static void OperateMenuAndJur(Task task, IHashObject nodeValue, MenuType type, IHashObject otherJur, ref StringBuilder str)
        {
            // Each node runs in a transaction of its own on the shared task, so a failing node
            // does not undo the nodes stored before it.
            task.BeginTransaction();
            try
            {
                foreach (var item in nodeValue)
                {
                    // Every hash key becomes a same-named parameter (@MenuID, @Caption, @WebURL,
                    // @ParID, @OrderID, @IsRoot, @PageType, @ExtID, @ExtType), matching
                    // operateMenuSql.
                    task.AddParameter("@" + item.Key, item.Value);
                }
                task.ExecuteNonQuerySQL(operateMenuSql);
                task.AddParameter("@MenuID", nodeValue["MenuID"]);
                // Permission rows and the keep-list entry are handled only when the ext row exists
                // after the update or insert.
                if (task.ExecuteIntSQL(queryCountSql) > 0)
                {
                    // Builds a comma list such as 8101,8102 for the purge to split.
                    str.AppendFormat("{0}{1}", str.Length > 0 ? "," : "", nodeValue["MenuID"]);
                    //如果是根节点无需操作权限部分
                    if (type != MenuType.root)
                    {
                        if (type == MenuType.other)
                        {
                            task.AddParameter("@MenuID", nodeValue["MenuID"]);
                            task.AddParameter("@JurName", nodeValue["Caption"].ToString() + "查看");
                            task.AddParameter("@ExtID", nodeValue["ExtID"]);
                            task.ExecuteNonQuerySQL(operateOtherPageJurSql);
                        }
                        else
                        {
                            //bill 第三层节点默认 8110000 , account and report 第三层节点默认8120000
                            int s = type == MenuType.bill ? 8110000 : 8120000, e = s + 10000;
                            task.AddParameter("@MenuID", nodeValue["MenuID"]);
                            task.AddParameter("@Caption", nodeValue["Caption"]);
                            task.AddParameter("@ExtID", nodeValue["ExtID"]);
                            // When the base table has no permission for the menu, existing ext
                            // rows in [s, e) are renamed with the caption. Otherwise the next
                            // block is the highest JurID minus its last two digits, times 100,
                            // plus 100. E.g. bill max 8110113 gives 8110200, then type 1 at
                            // 8110210, types 2, 19, 12 at 8110211 to 8110213, print 8110214. A
                            // report with no rows gets 8120110 and 8120111.
                            task.AddParameter("@StartJurID", s);
                            task.AddParameter("@EndJurID", e);
                            task.ExecuteNonQuerySQL(operateBaseJurSql);
                        }
                        string menuId = nodeValue["MenuID"].ToString();
                        // Extra Limit XML permissions for this menu, looked up by its MenuID text,
                        // become type-99 rows, skipping names already present.
                        if (otherJur.ContainsKey(menuId))
                        {
                            foreach (IHashObject jurItem in (IHashObjectList)otherJur[menuId])
                            {
                                task.AddParameter("@MenuID", nodeValue["MenuID"]);
                                task.AddParameter("@JurName", jurItem["JurName"]);
                                task.AddParameter("@ExtID", nodeValue["ExtID"]);
                                task.ExecuteNonQuerySQL(operateOtherJurSql);
                            }
                        }
                    }
                }
                task.CommitTransaction();
            }
            catch (Exception)
            {
                // A failed node is rolled back and skipped without an error. Its ID is still kept
                // in the list, so the purge leaves its earlier rows.
                task.RollbackTransaction();
                str.AppendFormat("{0}{1}", str.Length > 0 ? "," : "", nodeValue["MenuID"]);
            }
        }

        /// <summary>
        /// 提取Menu或Limit xml
        /// </summary>
        private static XmlNodeList GetXml(PathInfo path, int xmlType)
        {
            XmlNodeList xmlList = null;
            bool isMenu = xmlType == 1;
            // Type 1 picks the Menu file and /Menu/menuNode; any other value picks the Limit file
            // and /Limit/limitNode.
            string xmlPath = isMenu ? menuPath : limitPath;
            string rePath = isMenu ? "Menu.xml" : "Limit.xml";
            string xmlName = path.Name + "_" + rePath;
            string nodeName = isMenu ? "/Menu/menuNode" : "/Limit/limitNode";
            // An extension with Name Shop reads ~/bin/SysCfgXml/Shop_Menu.xml. The check uses
            // Assembly while the file name uses Name. MapPath requires HttpContext.Current to be
            // set.
            string newPath = HttpContext.Current.Server.MapPath(path.Assembly == "D9Ext" ? xmlPath : xmlPath.Replace(rePath, xmlName));
            if (File.Exists(newPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Load errors from a malformed file propagate to the caller.
                xmlDoc.Load(newPath);
                xmlList = xmlDoc.SelectNodes(nodeName);
            }
            return xmlList;
        }

        /// <summary>
        /// 判断节点是否合法
        /// </summary>
        /// <param name="list">菜单节点值</param>
        private static bool IsValidMenu(IHashObject list)
        {
            //先验证是否存在参数为null的情况
            bool isValid = !list.Values.Contains(null);
            // After the null check each key is validated, and the loop stops as soon as isValid
            // turns false.
            foreach (var item in list)
            {
                if (!isValid)
                {
                    break;
                }
                switch (item.Key)
                {
                    case "MenuID":
                        int menuId = Convert.ToInt32(item.Value);
                        // MenuID must lie in 1001..9000.
                        isValid = isValid && (menuId > 1000 && menuId <= 9000);
                        break;
                    case "ParID":
                        int parID = Convert.ToInt32(item.Value);
                        // ParID must be 0, 1000..4600 or 8000..9000; for example 5000 is rejected.
                        isValid = isValid && ((parID >= 1000 && parID <= 4600) || (parID >= 8000 && parID <= 9000) || parID == 0);
                        break;
                    case "WebURL":
                        string webURL = item.Value.ToString();
                        //非根节点还需要增加URL验证
                        isValid = Convert.ToInt32(list["IsRoot"]) == 0 ? isValid && !string.IsNullOrWhiteSpace(webURL) : isValid;
                        break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// 返回其他页面权限
        /// </summary>
        private static IHashObject GetOtherJur(XmlNodeList limitNodeList)
        {
            IHashObject data = new HashObject();
            if (limitNodeList != null && limitNodeList.Count > 0)
            {
                foreach (XmlNode node in limitNodeList)
                {
                    XmlNodeList menutmpList = node.SelectNodes("menuid");
                    XmlNodeList limittmpList = node.SelectNodes("limitname");
                    XmlNode menutmp = (menutmpList != null && menutmpList.Count > 0) ? menutmpList[0] : null;
                    XmlNode limittmp = (limittmpList != null && limittmpList.Count > 0) ? limittmpList[0] : null;
                    if (menutmp != null && limittmp != null)
                    {
                        string menutmpValue = menutmp.InnerText.Trim();
                        string limittmpValue = limittmp.InnerText.Trim();
                        int intValue;
                        // Each limitNode needs a menuid in 1001..9000 and a non-blank limitname;
                        // any other node is ignored.
                        if (int.TryParse(menutmpValue, out intValue) && (intValue > 1000 && intValue <= 9000) && !string.IsNullOrWhiteSpace(limittmpValue))
                        {
                            IHashObjectList lis = new HashObjectList();
                            // Entries with the same menuid text add to one list; for example two
                            // limitNodes for 8101 give a two-item list under key 8101.
                            if (data.ContainsKey(menutmpValue))
                            {
                                lis = (IHashObjectList)data[menutmpValue];
                            }
                            IHashObject hs = new HashObject();
                            hs["MenuID"] = intValue;
                            hs["JurName"] = limittmpValue;
                            lis.Add(hs);
                            data[menutmpValue] = lis;
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 获取D9扩展的名称
        /// </summary>
        private static string GetD9ExtName()
        {
            GalbeniaWebSection config = (GalbeniaWebSection)WebConfigurationManager.GetSection("galbenia.web");
            PathCollection pathCol = config.PathMap;
            // Only PathMap[0] is treated as the extension registered for IoC, and only when its
            // DLL exists.
            if (pathCol != null && pathCol.Count > 0 && GetRescourceAssembly(config.PathMap[0].Assembly) != null)
            {
                return config.PathMap[0].Assembly;
            }
            return null;
        }

        /// <summary>
        /// 返回扩展程序集
        /// </summary>
        /// <param name="name">扩展的DLL名</param>
        /// <returns>扩展程序集</returns>
        internal static Assembly GetRescourceAssembly(string name)
        {
            // The DLL is looked for in the directory of the CodeBase of the assembly containing
            // BillUtils, as name + .dll.
            string extDll = Path.Combine(Path.GetDirectoryName(new Uri(typeof(BillUtils).Assembly.GetName().CodeBase).LocalPath), name + ".dll");
            if (File.Exists(extDll))
            {
                return ExtBLL.GetAssembly(extDll);
            }
            return null;
        }

        /// <summary>
        /// 加载扩展程序集
        /// </summary>
        /// <param name="fileName">扩展的DLL文件名</param>
        /// <returns>扩展程序集</returns>
        private static Assembly GetAssembly(string fileName)
        {
            // The first read happens outside the lock, so a cached assembly is returned without
            // taking it.
            Assembly assembly = (Assembly)assemblyCache[fileName];
            if (assembly == null)
            {
                try
                {
                    lock (assemblyCache)
                    {
                        //必须重新拿一次，防止并发冲突
                        assembly = (Assembly)assemblyCache[fileName];
                        if (assembly == null)
                        {
                            // LoadFile loads from the exact path, and the full path is the cache
                            // key.
                            assembly = Assembly.LoadFile(fileName);
                            assemblyCache[fileName] = assembly;
                        }
                    }
                }
                catch
                {
                    // Any exception inside the try, including a failed LoadFile, surfaces as an
                    // HTTP 404 naming the file.
                    throw new HttpException(404, string.Format("文件加载失败：{0}", fileName));
                }
            }
            return assembly;
        }

        #endregion
    }
}
