/*
 * Finds the page and row of the warehouse an operator last selected within the active warehouses
 * under the same parent type. GetLastSelectPage checks for a stored selection through
 * GetLastSelectID and reads the operator's access level through IsAllLimit. It then gets the
 * parent type of the selected warehouse, loads that parent's warehouses through GetPageData and
 * turns the position of the match into a page and a row. The inOutType string decides which stored
 * selection is read, and every query runs on the inherited Db after its parameters are added.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCKtypeDAL : DALParent
    {
        public TCKtypeDAL()
        { }

        /// <summary>
        /// 获取父级仓库
        /// </summary>
        public int GetParID(int whsID)
        {
            IHashObject row = new HashObject();
            string sql = @"SELECT WhsTypeID FROM BD_Whs WHERE WhsID = @WhsID";
            Db.AddParameter("@WhsID", whsID);
            row = Db.SelectFirstRow(sql);
            if (row != null)
            {
                return row.GetValue<int>("WhsTypeID", 0);
            }
            return 0;
        }

        /// <summary>
        /// 获取最后选择的基础资料所在的页数
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize, string inOutType)
        {
            int lastSelectID = this.GetLastSelectID(operatorID, inOutType);
            if (lastSelectID == 0)
            {
                return null;
            }

            // A result of 0 ends the lookup with null; only a result of 1 later limits the list to
            // the warehouses returned by UF_BD_KtypeLimit.
            int isAllLimit = this.IsAllLimit(operatorID);
            if (isAllLimit == 0)
            {
                return null;
            }

            IHashObject result = new HashObject();
            // The list holds only the warehouses that share the WhsTypeID of the last selected
            // warehouse.
            int parID = this.GetLastSelectParID(operatorID, inOutType);
            DataTable pageData = GetPageData(operatorID, isAllLimit, parID);
            int pageNo = 1;
            int rowID = 0;

            // This counts 1-based positions; if the warehouse is not in the list, it ends at the
            // row count plus one.
            int tempRowID = 1;
            foreach (DataRow row in pageData.Rows)
            {
                if (Convert.ToInt32(row["WhsID"]) == lastSelectID)
                {
                    break;
                }
                tempRowID = tempRowID + 1;
            }

            // Position 15 with a pageSize of 7 gives page 14 / 7 + 1 = 3 and row 14 % 7 + 1 = 1; a
            // pageSize of 0 throws on the division.
            pageNo = (tempRowID - 1) / pageSize + 1;
            rowID = (tempRowID - 1) % pageSize + 1;
            result["PageNo"] = pageNo;
            result["RowID"] = rowID;
            return result;
        }

        /// <summary>
        /// 获取某人最后选择的仓库
        /// </summary>
        private int GetLastSelectID(int operatorID, string inOutType)
        {
            // "InWhsID" maps to BaseType 7, "OutWhsID" maps to 8, and any other value, null
            // included, maps to 4, so each kind keeps its own last selection.
            int baseType;
            switch (inOutType)
            {
                case "InWhsID":
                    baseType = 7;
                    break;
                case "OutWhsID":
                    baseType = 8;
                    break;
                default:
                    baseType = 4;
                    break;
            }
            
            IHashObject row = new HashObject();
            string sql = @"SELECT BaseID FROM OT_LastSelectedBaseInfo WHERE OperatorID = @OperatorID AND BaseType = @BaseType";
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BaseType", baseType);
            row = Db.SelectFirstRow(sql);
            if (row != null)
            {
                return row.GetValue<int>("BaseID", 0);
            }
            return 0;
        }

        /// <summary>
        /// 获取人员最后选择仓库对应的父级
        /// </summary>
        public int GetLastSelectParID(int operatorID, string inOutType)
        {
            // This runs the last-selection query again and then reads that warehouse's WhsTypeID;
            // with no selection it looks up WhsID 0.
            int whsID = this.GetLastSelectID(operatorID, inOutType);
            return this.GetParID(whsID);
        }

        /// <summary>
        /// 是否全仓库权限
        /// </summary>
        private int IsAllLimit(int operatorID)
        {
            Db.AddParameter("@OperatorID", operatorID);
            return Db.ExecuteIntSQL(@"SELECT dbo.UF_BD_IsAllKtypeLimit(@OperatorID)");
        }

        /// <summary>
        /// 是否对某仓库有访问权限
        /// </summary>
        private bool IsHaveLimit(int operatorID, int btypeID)
        {
            // Returns true as soon as btypeID matches a WhsID row the function returns for the
            // operator, and false otherwise.
            bool result = false;

            Db.AddParameter("@OperatorID", operatorID);
            DataTable ktype = Db.ExecuteSQL(@"SELECT WhsID FROM dbo.UF_BD_KtypeLimit(@OperatorID)");
            foreach (DataRow row in ktype.Rows)
            {
                if (Convert.ToInt32(row["WhsID"]) == btypeID)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取可以查看的数据记录
        /// </summary>
        private DataTable GetPageData(int operatorID, int isAllLimit, int parID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT a.WhsID FROM BD_Whs a");
            // The join is added only when isAllLimit is 1; any other value lists every active
            // warehouse of the parent.
            if (isAllLimit == 1)
            {
                sql.Append(" INNER JOIN dbo.UF_BD_KtypeLimit(@OperatorID) al ON al.WhsID =a.WhsID ");
            }
            sql.Append(" WHERE a.WhsTypeID = @ParID AND a.Stt = 1 ORDER BY a.WhsNO ASC");
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@ParID", parID);
            return Db.ExecuteSQL(sql.ToString());
        }
    }
}
