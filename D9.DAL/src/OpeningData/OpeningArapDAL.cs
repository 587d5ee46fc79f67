using System.Data;
using D9.Interface.DAL;
using D9.Interface.Model;
using D9.Model.OpeningData;
using Galbenia.Web.Script;

namespace D9.DAL.OpeningData
{
    /// <summary>
    /// 期初往来 (BD_ARAP: Qc* opening amounts, Qm* balances)
    /// </summary>
    public class OpeningArapDAL : OpeningDALParent, IOpeningDAL<OpeningArapModel>
    {
        /// <summary>
        /// 期初往来列表; the pager's values (PageNo, PageSize, ParID, UserID ...) are the parameters.
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryOpeningArap", param);
        }

        /// <summary>
        /// 期初往来合计
        /// </summary>
        public IHashObject GetSum(IHashObject param)
        {
            IHashObject sum = Db.SelectFirstRow(
                "SELECT SUM(QcAR) AS QcAR, SUM(QcAP) AS QcAP, SUM(QcBR) AS QcBR, SUM(QcBP) AS QcBP FROM BD_ARAP");
            return sum ?? new HashObject();
        }

        /// <summary>
        /// 保存往来单位的期初应收、应付、预收、预付; the balances move by the change of the opening
        /// amounts. Refused once the account has started.
        /// </summary>
        public IResultData SaveData(OpeningArapModel model)
        {
            IResultData refused = RefuseWhenOpen();
            if (refused != null)
            {
                return refused;
            }
            string sql = @"UPDATE BD_ARAP SET QmAR = QmAR + @QcAR - QcAR, QmAP = QmAP + @QcAP - QcAP,
                                QmBR = QmBR + @QcBR - QcBR, QmBP = QmBP + @QcBP - QcBP,
                                QcAR = @QcAR, QcAP = @QcAP, QcBR = @QcBR, QcBP = @QcBP
                           WHERE BTypeID = @BTypeID
                           IF @@ROWCOUNT = 0
                               INSERT INTO BD_ARAP(BTypeID, QcAR, QcAP, QcBR, QcBP, QmAR, QmAP, QmBR, QmBP)
                               VALUES(@BTypeID, @QcAR, @QcAP, @QcBR, @QcBP, @QcAR, @QcAP, @QcBR, @QcBP)";
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@BTypeID", model.BTypeID);
                Db.AddParameter("@QcAR", model.QcAR);
                Db.AddParameter("@QcAP", model.QcAP);
                Db.AddParameter("@QcBR", model.QcBR);
                Db.AddParameter("@QcBP", model.QcBP);
                Db.ExecuteNonQuerySQL(sql);
            }, "期初往来保存失败，请稍后重试");
        }
    }
}
