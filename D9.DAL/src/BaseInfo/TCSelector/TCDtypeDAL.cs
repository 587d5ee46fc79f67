/*
 * Finds where an operator's last selected department sits in a paged selector list.
 * GetLastSelectPage reads the saved department ID, looks up its parent, loads the active
 * departments under that parent sorted by DeptCode, and turns the department's 1-based position
 * into a page number and a row within that page. Each query adds its parameters to Db just before
 * it runs, so every AddParameter call must stay next to the query that uses it.
 */
using Galbenia.Web.Script;
using D9.Interface.DAL;
using D9.Interface.Model;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCDtypeDAL : DALParent
    {
        public int GetParID(int deptId)
        {
            IHashObject result = new HashObject();

            string sql = "SELECT ParID FROM BD_Dept WHERE DeptId = @DeptId";

            Db.AddParameter("@DeptId", deptId);
            result = Db.SelectFirstRow(sql);

            // When no BD_Dept row matches, including a deptId of 0, the method returns 0 as the
            // parent ID.
            if (result != null)
            {
                return result.GetValue<int>("ParID", 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 根据上次选择的部门ID获取部门分类选择框的页数
        /// </summary>
        /// <returns></returns>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            //上次最后选择的部门ID
            int lastDeptID = GetLastSelectID(operatorID);

            // With no saved selection there is no page to restore, so the caller gets null instead
            // of a PageNo/RowID object.
            if (lastDeptID == 0) return null;

            IHashObject result = new HashObject();

            // GetLastSelectParID runs the last-selection lookup a second time before it finds the
            // parent.
            int parID = GetLastSelectParID(operatorID);//上次选择部门的父节点

            DataTable pageData = new DataTable();

            pageData = GetPageData(parID);
            int maxRow = pageData.Rows.Count;

            int pageNo = 1;//默认就是第一页
            int rowID = 0;
            // i is a 1-based position; if the department is not among the active siblings, the
            // loop ends with i equal to the row count plus one.
            int i = 1;
            foreach (DataRow dr in pageData.Rows)
            {
                if (Convert.ToInt32(dr["DeptID"]) == lastDeptID)
                {
                    break;
                }
                i++;
            }

            //第几行数据
            pageNo = ((i - 1) / pageSize) + 1;
            //所在页整除每页显示数
            rowID = ((i - 1) % pageSize) + 1;

            result["PageNo"] = pageNo;
            result["RowID"] = rowID;

            return result;
        }

        /// <summary>
        /// 查询上次最后选择的部门ID
        /// </summary>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        private int GetLastSelectID(int operatorID)
        {
            IHashObject result = new HashObject();

            string sql = "SELECT BaseID FROM OT_LastSelectedBaseInfo WHERE OperatorID = @OperatorID AND BaseType = @BaseType";

            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BaseType", 3);
            result = Db.SelectFirstRow(sql);

            if (result != null)
            {
                return result.GetValue<int>("BaseID", 0);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 查询上次最后选择的部门ID所在的父节点
        /// </summary>
        /// <param name="operatorID"></param>
        /// <returns></returns>
        public int GetLastSelectParID(int operatorID)
        {
            int baseID = GetLastSelectID(operatorID);

            //查询部门ID所在的父节点
            return GetParID(baseID);
        }

        /// <summary>
        /// 根据部门父节点查询出同一父部门下排序好的部门ID集合
        /// </summary>
        /// <param name="parID"></param>
        /// <returns></returns>
        private DataTable GetPageData(int parID)
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            DataTable dt = new DataTable();

            // Only rows with Stt = 1 are returned, and the DeptCode order sets the positions that
            // GetLastSelectPage counts.
            sql.Append("SELECT DeptID FROM BD_Dept WHERE ParID = @ParID AND Stt = 1 ORDER BY DeptCode ASC");

            Db.AddParameter("@ParID", parID);
            dt = Db.ExecuteSQL(sql.ToString());

            return dt;
        }
    }
}
