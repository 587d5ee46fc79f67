/*
 * Saves a sales return bill through the shared BillParentDAL helpers, one call per part, using the
 * return bill's own procedure names. The header save comes first, because the detail, serial,
 * account and score calls all read bill.BillNo. Details must be saved before serials, since
 * SerialSave passes each row's DID.
 */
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
                // Each row's serials are tied to that row's WhsID. A row with no serials is still
                // passed to SaveSerials.
                SaveSerials("UP_PD_SaveSellRetSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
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
            SaveBillScore(score, bill.BillType, bill.BillNo, bill.BillDate);
        }
    }
}
