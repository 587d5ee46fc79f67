/*
 * Saves and posts points-exchange bills as other-out bills. BillPost calls these overrides to
 * check the customer, warehouse, VIP card and rows. It saves through one DAL on the shared helper
 * and takes the card's points change from GetVipCardChangeCent.
 */
using D9.DAL.Bill.Vip;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Vip
{
    /// <summary>
    /// 积分兑换单的保存过账：兑换单页面以销售出库单的类型名 SaleBill 和其它出库单的模型取得它
    /// （销售出库单 SaleBillBLL 是同名的另一种模型的过账）。过账后会员卡的积分减去兑换积分。
    /// </summary>
    [StructureMap.Pluggable("SaleBill")]
    public class ExchangeBillPostBLL : BillPost<OtherOutBillModel, OtherOutBillDetail>
    {
        private ExchangeBillPostDAL dal = new ExchangeBillPostDAL();

        protected override void SetDbHelper()
        {
            // The DAL works through the same database helper as the base posting steps.
            dal.Db = this.Db;
        }

        protected override void BillIndexSave()
        {
            dal.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            dal.BillDetailSave(bill);
        }

        protected override void BillSerialSave()
        {
            dal.SerialSave(bill);
        }

        protected override string AutoCreateComment()
        {
            // Names the first row's goods, followed by BTypeName and ElyName.
            return string.Format("积分兑换【{0}】等给【{1}】：{2}",
                                bill.Details[0].GoodsName,
                                bill.BTypeName,
                                bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            // These run only after the base header check passes.
            CheckBtype(bill.BTypeID, 1);
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        public override bool CheckRelation()
        {
            // Drafts and bills without a card (VipCardID 0) skip the card check; the base relation
            // check runs in every case.
            if (bill.IsDraft == 0 && bill.VipCardID != 0)
            {
                CheckVipCard(bill.VipCardID);
            }
            return base.CheckRelation();
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // For each row the goods is checked, then its position within that row's own
            // warehouse, then its Ppt pair.
            foreach (OtherOutBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }

        /// <summary>
        /// Example: an ExchangeCent of 300 returns -300, and an ExchangeCent of 0 returns 0.
        /// </summary>
        protected override decimal GetVipCardChangeCent()
        {
            // The points exchanged for the goods leave the card.
            return -bill.ExchangeCent;
        }
    }
}
