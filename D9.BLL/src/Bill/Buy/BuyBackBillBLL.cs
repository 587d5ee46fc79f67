/*
 * Supplies the purchase-return hooks of the BillPost base. The save overrides pass the current
 * bill to one BuyBackBillDAL, and SetDbHelper gives that DAL the base's Db. The check overrides
 * add counterparty, warehouse, goods and receiving-account checks on top of the base checks.
 * GetCheckDetailList fills the audit check data with the bill totals only.
 */
using D9.DAL.Bill.Buy;
using D9.Model.Bill;

namespace D9.BLL.Bill.Buy
{
    /// <summary>
    /// 采购退货单的保存过账（过账管理按单据类型名 BuyBackBill 取得）
    /// </summary>
    [StructureMap.Pluggable("BuyBackBill")]
    public class BuyBackBillBLL : BillPost<BuyBackBillModel, BuyBackBillDetail>
    {
        /// <summary>
        /// Every save hook below goes through b_DAL, so b_DAL has to receive Db here before any of
        /// them runs.
        /// </summary>
        protected override void SetDbHelper()
        {
            b_DAL.Db = Db;
        }

        /// <summary>
        /// One DAL instance per BLL instance, reused by all the save hooks.
        /// </summary>
        BuyBackBillDAL b_DAL = new BuyBackBillDAL();

        protected override void BillIndexSave()
        {
            b_DAL.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            b_DAL.BillDetailSave(bill);
        }

        protected override void BillSerialSave()
        {
            b_DAL.SerialSave(bill);
        }

        protected override void BillMulAccountSave()
        {
            // Receiving accounts are saved only when IsAccounts is 1.
            if (bill.IsAccounts == 1)
            {
                b_DAL.BillMulAccountSave(bill);
            }
        }

        /// <summary>
        /// Reads the first detail line, so the bill needs at least one line. For example, goods A,
        /// supplier B and clerk C give 采购退货【A】等给【B】：C.
        /// </summary>
        protected override string AutoCreateComment()
        {
            return string.Format("采购退货【{0}】等给【{1}】：{2}",
                                bill.Details[0].GoodsName,
                                bill.BTypeName,
                                bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            // Only a failing base header check makes this return false. The two checks after it
            // return nothing that is used here, so the method returns true once they finish.
            if (!base.CheckBillIndex())
                return false;
            CheckBtype(bill.BTypeID, 1);
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Runs once per detail line, checking the line's goods, its location within its own
            // warehouse, and its property pair.
            foreach (BuyBackBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }

        protected override bool CheckBillEnd()
        {
            if (!base.CheckBillEnd())
                return false;
            CheckBillEndFinance(bill.FinanceID, "收款账户");
            return true;
        }

        /// <summary>
        /// Only Total and PayRecTotal go into the audit check. Unlike the purchase-in and
        /// sales-order bills, no per-line entries are added.
        /// </summary>
        protected override void GetCheckDetailList()
        {
            auditCheckBill = new BillAuditCheck()
            {
                Total = bill.Total,
                PayRecTotal = bill.PayRecTotal
            };
        }
    }
}
