/*
 * Builds the permission-editing page for one role and saves the edited permissions. On load,
 * Initialize reads three feature switches from configuration and turns them into page flags and
 * labels. It then calls IniForm, which fills the page Context with the current user's own limits
 * and one grid per permission area for the role named by the roleId page parameter. Several grid
 * builders then trim or relabel rows according to those flags, the program's VersionCategory, or
 * another config switch. The client sends the edited result back through the Save web method.
 */
namespace D9.SysSet
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using D9.BLL;
    using D9.BLL.SysSet;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Page for viewing and changing a role's limits. Session data such as SessionManager.UserID is
    /// read throughout, so a logged-in session is expected.
    /// </summary>
    [NeedLogin]
    public class UserLimit : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Keyed by the first three characters of a JurID.
        /// </summary>
        private IDictionary<string, IList<IHashObject>> limitDic = new Dictionary<string, IList<IHashObject>>();

        /// <summary>
        /// The order matters: base.Initialize runs first, then the flags and labels are written to
        /// pageParams, and only then is IniForm called. GetStockOtherGrid and GetStockReportGrid
        /// read AdjustWshName and AdjustWshBtnName, so those keys must already be set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // 0x3d is 61.
            base.Context["width"] = 0x3d;
            base.Context["allLimit"] = null;
            pageParams["PropertyM"] = ConfigData.GeteValue<int>(D9.Model.ConfigKey.启用属性出入库, 0, null) == 1;
            pageParams["HasWhsPt"] = ConfigData.GeteValue<int>(D9.Model.ConfigKey.启用货位管理, 0, null) == 1;
            pageParams["AccountType"] = ConfigData.GeteValue<int>(D9.Model.ConfigKey.开启文件材料管理, 0, null) == 1;
            // The adjustment permission is shown when either feature is on. It is hidden only when
            // both are off.
            if (((bool) pageParams["PropertyM"]) || ((bool) pageParams["HasWhsPt"]))
            {
                base.Context["AdjustWshPtLimit"] = true;
            }
            else
            {
                base.Context["AdjustWshPtLimit"] = false;
            }
            base.Context["AccountType"] = (bool) pageParams["AccountType"];
            base.Context["PropertyM"] = (bool) pageParams["PropertyM"];
            base.Context["HasWhsPt"] = (bool) pageParams["HasWhsPt"];
            // Picks the adjustment labels. With PropertyM true and HasWhsPt false, the first pair
            // is used. With HasWhsPt only, the second pair is used. Both on, or both off, fall
            // through to the combined pair.
            if (((bool) pageParams["PropertyM"]) && !((bool) pageParams["HasWhsPt"]))
            {
                pageParams["AdjustWshName"] = "属性库存调整";
                pageParams["AdjustWshBtnName"] = "属性调整";
            }
            else if (!((bool) pageParams["PropertyM"]) && ((bool) pageParams["HasWhsPt"]))
            {
                pageParams["AdjustWshName"] = "货位库存调整";
                pageParams["AdjustWshBtnName"] = "货位调整";
            }
            else
            {
                pageParams["AdjustWshName"] = "货位及属性调整";
                pageParams["AdjustWshBtnName"] = "属性货位调整";
            }
            this.IniForm();
        }

        /// <summary>
        /// Groups rows by the first three characters of JurID. Each group is a list of JurID and
        /// opp pairs, kept in row order. For example, JurIDs 14304 and 14305 both go under key
        /// "143". A JurID shorter than three characters makes Substring throw.
        /// </summary>
        private IDictionary<string, IList<IHashObject>> GetDic(DataTable dt)
        {
            IDictionary<string, IList<IHashObject>> dictionary = new Dictionary<string, IList<IHashObject>>();
            foreach (DataRow row in dt.Rows)
            {
                string key = row["JurID"].ToString().Substring(0, 3);
                if (!dictionary.ContainsKey(key))
                {
                    IHashObject item = new HashObject();
                    item["JurID"] = row["JurID"];
                    item["opp"] = row["opp"];
                    IList<IHashObject> list = new List<IHashObject>();
                    list.Add(item);
                    dictionary.Add(key, list);
                }
                else
                {
                    IHashObject item = new HashObject();
                    item["JurID"] = row["JurID"];
                    item["opp"] = row["opp"];
                    dictionary[key].Add(item);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Packs four limit enum values into one decimal id. 0x186a0 is 100000 and 0x2710 is 10000.
        /// For example, menu 1, page 2, retail 3, column 4 gives 100000 + 20000 + 300 + 4 = 120304.
        /// The parts stay separate only while pageLimit is below 10 and retailLimit and columnLimit
        /// are below 100.
        /// </summary>
        public static int GetJurID(MenuLimit menuLimit, PageLimit pageLimit, RetailLimit retailLimit, ColumnLimit columnLimit)
        {
            return ((((int) menuLimit) * 0x186a0) + (((int) pageLimit) * 0x2710)) + (((int) retailLimit) * 100) + ((int) columnLimit);
        }

        /// <summary>
        /// roleId must be present and numeric, or Convert.ToInt32 throws. userLimit and
        /// userExtLimit describe the logged-in user, not the role. Every grid describes the role
        /// being edited.
        /// </summary>
        private void IniForm()
        {
            RoleBLL bll = new RoleBLL();
            int roleID = Convert.ToInt32(pageParams["roleId"].ToString());
            base.Context["userLimit"] = new RoleBLL().GetUserLimit(SessionManager.UserID);
            base.Context["userExtLimit"] = new RoleBLL().GetUserExtLimit(SessionManager.UserID);
            base.Context["userID"] = SessionManager.UserID;
            base.Context["sysManageGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.SysManageGrid);
            base.Context["baseOtherGrid"] = bll.GetBaseGrid(roleID, OperatorLimitGrid.BaseOtherGrid);
            base.Context["buyOtherGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.BuyOtherGrid);
            // The sale, stock, other, buy report, sale report and stock report grids go through
            // local helpers, which trim or relabel rows. The remaining grids come straight from
            // RoleBLL.
            base.Context["saleOtherGrid"] = this.GetSaleOtherGrid(roleID);
            base.Context["stockOtherGrid"] = this.GetStockOtherGrid(roleID);
            base.Context["financeOtherGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.FinanceOtherGrid);
            base.Context["otherGrid"] = this.GetOtherLimitGrid(roleID);
            base.Context["billOtherGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.BillOtherGrid);
            base.Context["OSMgtGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.OSMgtGrid);
            base.Context["vipOtherGrid"] = bll.GetOtherGrid(roleID, OperatorLimitGrid.VipOtherGrid);
            base.Context["baseGrid"] = bll.GetBaseInfoGrid(roleID, OperatorLimitGrid.BaseGrid);
            base.Context["classGrid"] = bll.GetBaseClaseGrid(roleID, OperatorLimitGrid.ClassGrid);
            base.Context["buyBillGrid"] = bll.GetBillGrid(roleID, OperatorLimitGrid.BuyBillGrid);
            base.Context["buyReportGrid"] = this.GetBuyReportGrid(roleID);
            base.Context["saleBillGrid"] = bll.GetBillGrid(roleID, OperatorLimitGrid.SaleBillGrid);
            base.Context["saleReportGrid"] = this.GetSaleReportGrid(roleID);
            base.Context["stockBillGrid"] = bll.GetBillGrid(roleID, OperatorLimitGrid.StockBillGrid);
            base.Context["vipBillGrid"] = bll.GetBillGrid(roleID, OperatorLimitGrid.VipBillGrid);
            base.Context["stockReportGrid"] = this.GetStockReportGrid(roleID);
            base.Context["financeBillGrid"] = bll.GetBillGrid(roleID, OperatorLimitGrid.FinanceBillGrid);
            base.Context["financeReportGrid"] = bll.GetReportGrid(roleID, OperatorLimitGrid.FinanceReportGrid);
            base.Context["searchGrid"] = this.GetSearchGrid();
            base.Context["vipReportGrid"] = bll.GetReportGrid(roleID, OperatorLimitGrid.VipReportGrid);
            base.Context["HasExt"] = SessionManager.GetLoginUser().HasExt;
            // When the login user has no extension feature, -1 is passed instead of the role id.
            if (SessionManager.GetLoginUser().HasExt)
            {
                base.Context["extBillGrid"] = bll.GetExtBillGrid(roleID);
                base.Context["extReportGrid"] = bll.GetExtReportGrid(roleID);
                base.Context["extOtherGrid"] = bll.GetExtOtherGrid(roleID);
            }
            else
            {
                base.Context["extBillGrid"] = bll.GetExtBillGrid(-1);
                base.Context["extReportGrid"] = bll.GetExtReportGrid(-1);
                base.Context["extOtherGrid"] = bll.GetExtOtherGrid(-1);
            }
        }

        /// <summary>
        /// With no stored settings for the role, it returns the two fixed entries with CfgValue 0.
        /// Otherwise it builds one item per stored row, copying CfgValue for ids 4001 and 4002.
        /// 0xfa1 is 4001 and 0xfa2 is 4002.
        /// </summary>
        private IHashObjectList GetSearchGrid()
        {
            DataTable cfgLimit = new RoleBLL().GetCfgLimit(Convert.ToInt32(pageParams["roleId"].ToString()));
            IHashObjectList list = new HashObjectList();
            if (cfgLimit.Rows.Count == 0)
            {
                IHashObject item = new HashObject();
                item["LimitName"] = "业务草稿";
                item["CfgID"] = 0xfa1;
                item["CfgValue"] = 0;
                list.Add(item);
                item = new HashObject();
                item["LimitName"] = "经营历程";
                item["CfgID"] = 0xfa2;
                item["CfgValue"] = 0;
                list.Add(item);
            }
            else
            {
                foreach (DataRow row in cfgLimit.Rows)
                {
                    IHashObject item = new HashObject();
                    if (row["CfgID"].ToString() == "4001")
                    {
                        item["LimitName"] = "业务草稿";
                        item["CfgID"] = 0xfa1;
                        item["CfgValue"] = row["CfgValue"];
                    }
                    else if (row["CfgID"].ToString() == "4002")
                    {
                        item["LimitName"] = "经营历程";
                        item["CfgID"] = 0xfa2;
                        item["CfgValue"] = row["CfgValue"];
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Renames the row with jurid_5 14304 to the button label that Initialize chose. For this
        /// reason, Initialize must have set AdjustWshBtnName first.
        /// </summary>
        private DataTable GetStockOtherGrid(int roleID)
        {
            DataTable otherGrid = new RoleBLL().GetOtherGrid(roleID, OperatorLimitGrid.StockOtherGrid);
            foreach (DataRow row in otherGrid.Rows)
            {
                if (row["jurid_5"].ToString() == "14304")
                {
                    row["LimitName"] = pageParams["AdjustWshBtnName"].ToString();
                }
            }
            return otherGrid;
        }

        /// <summary>
        /// Renames row 14205 to the adjustment label. When the detailed logistics switch is off, it
        /// drops rows 14212 and 14213.
        /// </summary>
        private DataTable GetStockReportGrid(int roleID)
        {
            DataTable reportGrid = new RoleBLL().GetReportGrid(roleID, OperatorLimitGrid.StockReportGrid);
            // These rows start as new detached rows of the same table and are replaced if the loop
            // finds a match. Removal happens after the loop because changing Rows while
            // enumerating it would break the foreach.
            DataRow row = reportGrid.NewRow();
            DataRow row2 = reportGrid.NewRow();
            foreach (DataRow row3 in reportGrid.Rows)
            {
                if (row3["jurid_5"].ToString() == "14205")
                {
                    row3["LimitName"] = pageParams["AdjustWshName"].ToString();
                }
                if (row3["jurid_5"].ToString() == "14212")
                {
                    row = row3;
                }
                if (row3["jurid_5"].ToString() == "14213")
                {
                    row2 = row3;
                }
            }
            // The switch defaults to false when it is not configured, so the two rows are removed
            // by default.
            if (!ConfigData.GeteValue<bool>(D9.Model.ConfigKey.启用物流详细进销存, false, null))
            {
                reportGrid.Rows.Remove(row);
                reportGrid.Rows.Remove(row2);
            }
            return reportGrid;
        }

        /// <summary>
        /// Rows 17123 and 17124 are kept only when VersionCategory is exactly 2. If VersionCategory
        /// is not a number, int.Parse throws.
        /// </summary>
        private DataTable GetOtherLimitGrid(int roleID)
        {
            DataTable otherGrid = new RoleBLL().GetOtherGrid(roleID, OperatorLimitGrid.OtherGrid);
            // As in the stock report grid, matches are remembered during the loop and removed
            // afterwards, so the collection is never modified while it is being enumerated.
            DataRow row = otherGrid.NewRow();
            DataRow row2 = otherGrid.NewRow();
            foreach (DataRow row3 in otherGrid.Rows)
            {
                if (row3["jurid_5"].ToString() == "17123")
                {
                    row = row3;
                }
                if (row3["jurid_5"].ToString() == "17124")
                {
                    row2 = row3;
                }
            }
            if (int.Parse(LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString).VersionCategory) != 2)
            {
                otherGrid.Rows.Remove(row);
                otherGrid.Rows.Remove(row2);
            }
            return otherGrid;
        }

        /// <summary>
        /// Drops report row 12206 when VersionCategory is 0. Any other value keeps it.
        /// </summary>
        private DataTable GetBuyReportGrid(int roleID)
        {
            DataTable reportGrid = new RoleBLL().GetReportGrid(roleID, OperatorLimitGrid.BuyReportGrid);
            DataRow row = reportGrid.NewRow();
            foreach (DataRow row2 in reportGrid.Rows)
            {
                if (row2["jurid_5"].ToString() == "12206")
                {
                    row = row2;
                }
            }
            if (int.Parse(LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString).VersionCategory) == 0)
            {
                reportGrid.Rows.Remove(row);
            }
            return reportGrid;
        }

        /// <summary>
        /// Drops rows 13304 and 13305 when VersionCategory is 0. VersionCategory is looked up
        /// through the session connection string each time one of these helpers runs.
        /// </summary>
        private DataTable GetSaleOtherGrid(int roleID)
        {
            DataTable otherGrid = new RoleBLL().GetOtherGrid(roleID, OperatorLimitGrid.SaleOtherGrid);
            DataRow row = otherGrid.NewRow();
            DataRow row2 = otherGrid.NewRow();
            foreach (DataRow row3 in otherGrid.Rows)
            {
                if (row3["jurid_5"].ToString() == "13304")
                {
                    row = row3;
                }
                if (row3["jurid_5"].ToString() == "13305")
                {
                    row2 = row3;
                }
            }
            if (int.Parse(LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString).VersionCategory) == 0)
            {
                otherGrid.Rows.Remove(row);
                otherGrid.Rows.Remove(row2);
            }
            return otherGrid;
        }

        /// <summary>
        /// Drops sale report rows 13208 and 13209 when VersionCategory is 0, using the same
        /// find-then-remove pattern.
        /// </summary>
        private DataTable GetSaleReportGrid(int roleID)
        {
            DataTable reportGrid = new RoleBLL().GetReportGrid(roleID, OperatorLimitGrid.SaleReportGrid);
            DataRow row = reportGrid.NewRow();
            DataRow row2 = reportGrid.NewRow();
            foreach (DataRow row3 in reportGrid.Rows)
            {
                if (row3["jurid_5"].ToString() == "13208")
                {
                    row = row3;
                }
                if (row3["jurid_5"].ToString() == "13209")
                {
                    row2 = row3;
                }
            }
            if (int.Parse(LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString).VersionCategory) == 0)
            {
                reportGrid.Rows.Remove(row);
                reportGrid.Rows.Remove(row2);
            }
            return reportGrid;
        }

        /// <summary>
        /// Callable from the client page. It passes the whole submitted object to
        /// RoleBLL.UpDatalimit and returns that call's result unchanged.
        /// </summary>
        [WebMethod]
        public bool Save(IHashObject obj)
        {
            RoleBLL bll = new RoleBLL();
            return bll.UpDatalimit(obj);
        }
    }
}
