/*
 * Finds the category of a business unit and the page and row where the operator's last-chosen unit
 * appears in the selector list. GetLastSelectPage reads the last pick and checks the operator's
 * unit rights. It then lists the enabled units of that unit's category ordered by code, joined to
 * the permitted units when rights are restricted. Finally it hands the list to
 * LastSelectedBaseInfo.PageOf.
 */
using System.Data;
using System.Text;
using Galbenia.Web.Script;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 往来单位选择
    /// </summary>
    public class TCBtypeDAL : DALParent
    {
        /// <summary>
        /// 往来单位所属的类别 (BD_Btype.BtypeTypeID); 0 when the unit does not exist.
        /// </summary>
        public int GetParID(int btypeID)
        {
            Db.AddParameter("@BTypeID", btypeID);
            IHashObject row = Db.SelectFirstRow("SELECT BtypeTypeID FROM BD_Btype WHERE BTypeID = @BTypeID");
            // If no unit has this ID, the result is 0.
            return row != null ? row.GetValue<int>("BtypeTypeID", 0) : 0;
        }

        /// <summary>
        /// 获取最后选择的往来单位所在的页数; null when nothing was recorded or the operator may see
        /// no unit.
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize)
        {
            int lastSelectID = LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Btype);
            if (lastSelectID == 0)
            {
                return null;
            }

            // UF_BD_IsAllBtypeLimit: 0 no unit at all, 1 only the units of UF_BD_BtypeLimit.
            Db.AddParameter("@OperatorID", operatorID);
            int isAllLimit = Db.ExecuteIntSQL("SELECT dbo.UF_BD_IsAllBtypeLimit(@OperatorID)");
            // Any value other than 0 or 1 appends no join, so every enabled unit of the category
            // is listed.
            if (isAllLimit == 0)
            {
                return null;
            }

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT a.BTypeID FROM BD_Btype a");
            if (isAllLimit == 1)
            {
                sql.Append(" INNER JOIN dbo.UF_BD_BtypeLimit(@OperatorID) l ON l.BTypeID = a.BTypeID");
            }
            sql.Append(" WHERE a.BtypeTypeID = @ParID AND a.Stt = 1 ORDER BY a.BTypeCode ASC");
            Db.AddParameter("@OperatorID", operatorID);
            // Positions are counted only among the units of the last pick's own category.
            Db.AddParameter("@ParID", GetParID(lastSelectID));
            DataTable siblings = Db.ExecuteSQL(sql.ToString());
            // With pageSize 20, a unit at position 45 gives PageNo 44/20+1 = 3 and RowID 44%20+1 =
            // 5. An ID missing from the list counts as one past the last row.
            return LastSelectedBaseInfo.PageOf(siblings, "BTypeID", lastSelectID, pageSize);
        }

        /// <summary>
        /// 获取最后选择的往来单位所属的类别
        /// </summary>
        public int GetLastSelectParID(int operatorID)
        {
            // With no record the ID is 0, and GetParID then returns 0 unless a unit with ID 0
            // exists.
            return GetParID(LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Btype));
        }
    }
}
