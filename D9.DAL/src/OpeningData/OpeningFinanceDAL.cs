using System;
using System.Data;
using D9.Interface.DAL;
using D9.Interface.Model;
using D9.Model.OpeningData;
using Galbenia.Web.Script;

namespace D9.DAL.OpeningData
{
    /// <summary>
    /// 期初现金银行 / 期初收入支出 (BD_Funds: QcBalances opening, QmBalances balance per finance item)
    /// </summary>
    public class OpeningFinanceDAL : OpeningDALParent, IOpeningDAL<OpeningFinanceModel>
    {
        /// <summary>
        /// 期初科目列表 of the menu (MenuID) for the user (UserID), as the finance pager queries it.
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            Db.AddParameter("@MenuID", param.GetValue<int>("MenuID", 0));
            Db.AddParameter("@UserID", param.GetValue<int>("UserID", 0));
            return Db.ExecuteProcedure("UP_BD_QueryOpeningFinance");
        }

        /// <summary>
        /// 期初余额合计 over the leaf items (SonNum 0), so parent subtotals are not counted twice.
        /// </summary>
        public IHashObject GetSum(IHashObject param)
        {
            decimal total = 0;
            foreach (DataRow row in GetData(param).Rows)
            {
                if (Convert.ToString(row["SonNum"]) == "0")
                {
                    total += Convert.ToDecimal(row["QcBalances"]);
                }
            }
            IHashObject sum = new HashObject();
            sum["QcBalances"] = total;
            return sum;
        }

        /// <summary>
        /// 保存科目期初余额; the balance moves by the change of the opening amount. Refused once the
        /// account has started.
        /// </summary>
        public IResultData SaveData(OpeningFinanceModel model)
        {
            IResultData refused = RefuseWhenOpen();
            if (refused != null)
            {
                return refused;
            }
            string sql = @"UPDATE BD_Funds SET QmBalances = QmBalances + @QcBalances - QcBalances, QcBalances = @QcBalances
                           WHERE FinanceID = @FinanceID
                           IF @@ROWCOUNT = 0
                               INSERT INTO BD_Funds(FinanceID, QcBalances, QmBalances) VALUES(@FinanceID, @QcBalances, @QcBalances)";
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@FinanceID", model.FinanceID);
                Db.AddParameter("@QcBalances", model.QcBalances);
                Db.ExecuteNonQuerySQL(sql);
            }, "期初余额保存失败，请稍后重试");
        }
    }
}
