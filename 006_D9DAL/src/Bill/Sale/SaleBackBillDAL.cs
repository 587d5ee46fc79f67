using D9.Model.Bill;
using D9.Model.Bill.Sale;
using D9.Model.Vip;

namespace D9.DAL.Bill.Sale
{
    /// <summary>
    /// 销售退货单（PD_SellRetBill / PD_SellRetDetail）的保存：表头、明细、序列号、多账户、会员积分
    /// </summary>
    public class SaleBackBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(SaleBackBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveSellRetBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(SaleBackBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveSellRetDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(SaleBackBillModel bill)
        {
            foreach (SaleBackBillDetail detail in bill.Details)
            {
                foreach (BillSerial serial in detail.Serials)
                {
                    Db.AddParameter("@BillTypeID", bill.BillType);
                    Db.AddParameter("@BillNo", bill.BillNo);
                    Db.AddParameter("@BillDID", detail.DID);
                    Db.AddParameter("@GoodsID", detail.GoodsID);
                    Db.AddParameter("@WhsID", detail.WhsID);
                    Db.AddParameter("@Serial", serial.Serial);
                    Db.AddParameter("@Remark", serial.Remark);
                    Db.ExecuteProcedure("UP_PD_SaveSellRetSerial");
                }
            }
        }

        /// <summary>
        /// 保存多账户付款
        /// </summary>
        public void BillMulAccountSave(SaleBackBillModel bill)
        {
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }

        /// <summary>
        /// 保存单据的会员积分记录（PD_VipCardBillScore）：先删后插，每个积分明细一行
        /// </summary>
        public void SaveBillScore(BillScore score, SaleBackBillModel bill)
        {
            Db.AddParameter("@BillTypeID", bill.BillType);
            Db.AddParameter("@BillNo", bill.BillNo);
            Db.ExecuteNonQuerySQL("DELETE FROM PD_VipCardBillScore WHERE BillTypeID = @BillTypeID AND BillNo = @BillNo");
            foreach (VipCardScoreDetail detail in score.listScoreDetail)
            {
                Db.AddParameter("@BillTypeID", bill.BillType);
                Db.AddParameter("@BillNo", bill.BillNo);
                Db.AddParameter("@GoodsID", detail.GoodsID);
                Db.AddParameter("@Type", (int)detail.RecordType);
                Db.AddParameter("@Cent", detail.Cent);
                Db.AddParameter("@BillDate", bill.BillDate);
                Db.AddParameter("@ScoreRemark", detail.ScoreRemark ?? string.Empty);
                Db.ExecuteNonQuerySQL(@"INSERT INTO PD_VipCardBillScore (BillTypeID, BillNo, GoodsID, Type, Cent, BillDate, ScoreRemark)
                                        VALUES (@BillTypeID, @BillNo, @GoodsID, @Type, @Cent, @BillDate, @ScoreRemark)");
            }
        }
    }
}
