using System.Data;
using System.Text;
using Galbenia.Web.Script;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 资金账户 / 收支项目选择
    /// </summary>
    public class TCAtypeDAL : DALParent
    {
        /// <summary>
        /// 账户科目的父ID (BD_Finance.ParID); 0 when it does not exist. The same table holds every
        /// kind of finance item, so financeType does not change the lookup.
        /// </summary>
        public int GetParID(int atypeID, int financeType)
        {
            return GetParID(atypeID);
        }

        private int GetParID(int financeID)
        {
            Db.AddParameter("@FinanceID", financeID);
            IHashObject row = Db.SelectFirstRow("SELECT ParID FROM BD_Finance WHERE FinanceID = @FinanceID");
            return row != null ? row.GetValue<int>("ParID", 0) : 0;
        }

        /// <summary>
        /// 获取最后选择的账户所在的页数; null when nothing was recorded or the operator may see no
        /// account.
        /// </summary>
        public IHashObject GetLastSelectPage(int operatorID, int pageSize, int financeType)
        {
            int lastSelectID = LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Atype);
            if (lastSelectID == 0)
            {
                return null;
            }

            // UF_BD_IsAllAtypeLimit: 0 no account at all, 1 only the accounts of UF_BD_AtypeLimit.
            Db.AddParameter("@OperatorID", operatorID);
            int isAllLimit = Db.ExecuteIntSQL("SELECT dbo.UF_BD_IsAllAtypeLimit(@OperatorID)");
            if (isAllLimit == 0)
            {
                return null;
            }

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT a.FinanceID FROM BD_Finance a");
            if (isAllLimit == 1)
            {
                sql.Append(" INNER JOIN dbo.UF_BD_AtypeLimit(@OperatorID) l ON l.FinanceID = a.FinanceID");
            }
            sql.Append(" WHERE a.ParID = @ParID ORDER BY a.FinanceNO ASC");
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@ParID", GetParID(lastSelectID));
            DataTable siblings = Db.ExecuteSQL(sql.ToString());
            return LastSelectedBaseInfo.PageOf(siblings, "FinanceID", lastSelectID, pageSize);
        }

        /// <summary>
        /// 获取最后选择的账户的父ID
        /// </summary>
        public int GetLastSelectParID(int operatorID, int financeType)
        {
            return GetParID(LastSelectedBaseInfo.GetLastSelectID(Db, operatorID, LastSelectedBaseInfo.Atype));
        }
    }
}
