/*
 * Finds the page and row of the employee an operator last selected within the list of active
 * employees. GetLastSelectPage reads the stored selection through GetLastSelectID and loads
 * employee IDs ordered by ElyCode through GetPageData, optionally limited to one department. It
 * then turns the position of the match into a page number and a row number. GetDeptID is a
 * separate department lookup, and every query runs on the inherited Db after its parameters are
 * added.
 */
using System;
using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCEtypeDAL : DALParent
    {
        public TCEtypeDAL()
        { }

        /// <summary>
        /// 获取人员对应的部门信息
        /// </summary>
        public int GetDeptID(int elyID)
        {
            IHashObject row = new HashObject();
            string sql = @"SELECT DeptID FROM BD_Employee WHERE ElyID = @ElyID";
            Db.AddParameter("@ElyID", elyID);
            row = Db.SelectFirstRow(sql);
            if (row != null)
            {
                return row.GetValue<int>("DeptID", 0);
            }
            return 0;
        }

        /// <summary>
        /// 获取最后选择的基础资料所在的页数
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID, int deptID, int pageSize)
        {
            int lastSelectID = this.GetLastSelectID(operatorID);
            if(lastSelectID == 0)
            {
                // When there is no stored selection (no BaseID row, or a BaseID of 0), null is
                // returned and no position is worked out.
                return null;
            }

            IHashObject result = new HashObject();
            DataTable pageData = GetPageData(deptID);
            int pageNo = 1;
            int rowID = 0;

            // This is the 1-based position of the match; if the ID is not in the list, it ends at
            // the row count plus one.
            int tempRowID = 1;
            foreach (DataRow row in pageData.Rows)
            {
                if (Convert.ToInt32(row["ElyID"]) == lastSelectID)
                {
                    break;
                }
                tempRowID = tempRowID + 1;
            }

            // Position 23 with a pageSize of 10 gives page 22 / 10 + 1 = 3 and row 22 % 10 + 1 =
            // 3; a pageSize of 0 throws on the division.
            pageNo = (tempRowID - 1) / pageSize + 1;
            rowID = (tempRowID - 1) % pageSize + 1;
            result["PageNo"] = pageNo;
            result["RowID"] = rowID;
            return result;
        }

        /// <summary>
        /// 获取某人最后选择的员工
        /// </summary>
        private int GetLastSelectID(int operatorID)
        {
            IHashObject row = new HashObject();
            string sql = @"SELECT BaseID FROM OT_LastSelectedBaseInfo WHERE OperatorID = @OperatorID AND BaseType = @BaseType";
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BaseType", 2);
            row = Db.SelectFirstRow(sql);
            if (row != null)
            {
                return row.GetValue<int>("BaseID", 0);
            }
            return 0;
        }

        /// <summary>
        /// 获取可以查看的数据记录
        /// </summary>
        private DataTable GetPageData(int deptID)
        {
            // A deptID of 0 drops the department filter; ElyID 1 is left out in every case.
            string whereCase = deptID == 0 ? "" : " AND DeptID = @DeptID ";
            string sql = @"SELECT ElyID FROM BD_Employee WHERE Stt = 1 AND ElyID <> 1 " +  whereCase + " ORDER BY ElyCode ASC";
            Db.AddParameter("@DeptID", deptID);
            return Db.ExecuteSQL(sql);
        }
    }
}
