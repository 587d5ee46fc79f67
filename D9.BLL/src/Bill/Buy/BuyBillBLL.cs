/*
 * Supplies the purchase-in hooks of the BillPost base. The save overrides pass the current bill to
 * one BuyBillDAL, and SetDbHelper sets that DAL's Db. The check overrides add supplier, warehouse,
 * logistics-company, goods and payment-account checks after the base ones. GetCheckDetailList
 * builds the audit check from the bill totals plus one entry per detail line.
 */
using D9.DAL.Bill.Buy;
using D9.Model.Bill.Buy;

namespace D9.BLL.Bill.Buy
{
    /// <summary>
    /// 采购入库单的保存过账（过账管理按单据类型名 BuyBill 取得）
    /// </summary>
    [StructureMap.Pluggable("BuyBill")]
    public class BuyBillBLL : BillPost<BuyBillModel, BuyBillDetail>
    {
        protected override void SetDbHelper()
        {
            b_DAL.Db = Db;
        }

        /// <summary>
        /// Single DAL reused by all save hooks; it gets Db only through SetDbHelper.
        /// </summary>
        BuyBillDAL b_DAL = new BuyBillDAL();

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
            // Any IsAccounts value other than 1, such as 0, leaves this hook doing nothing.
            if (bill.IsAccounts == 1)
            {
                b_DAL.BillMulAccountSave(bill);
            }
        }

        /// <summary>
        /// Needs at least one detail line. Goods A from supplier B entered by clerk C gives
        /// 采购【A】等从【B】：C.
        /// </summary>
        protected override string AutoCreateComment()
        {
            return string.Format("采购【{0}】等从【{1}】：{2}",
                                bill.Details[0].GoodsName,
                                bill.BTypeName,
                                bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            // A failing base header check returns false at once. The results of the later checks
            // are not looked at here.
            if (!base.CheckBillIndex())
                return false;
            // The supplier and warehouse are checked with flag 1, where the logistics company
            // below gets 0.
            CheckBtype(bill.BTypeID, 1);
            CheckKtype(bill.WhsID, 1);
            // The logistics company is optional; when one is chosen it must exist.
            CheckBtype(bill.LogistBtypeID, 0);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (BuyBillDetail item in bill.Details)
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
            CheckBillEndFinance(bill.FinanceID, "付款账户");
            return true;
        }

        protected override void GetCheckDetailList()
        {
            // Total and PayRecTotal are copied together, so the audit sees both bill-level amounts
            // before any line entries are added.
            auditCheckBill = new Model.Bill.BillAuditCheck()
            {
                Total = bill.Total,
                PayRecTotal = bill.PayRecTotal
            };
            // One check entry per line, so the audit conditions on gifts and prices can see them.
            foreach (BuyBillDetail item in bill.Details)
            {
                // Each detail adds exactly one entry, so a three-line bill leaves listCheckDetail
                // with three entries.
                auditCheckBill.listCheckDetail.Add(new Model.Bill.BillAuditCheckDetail()
                {
                    GoodsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    TaxPrice = item.TaxPrice,
                    UnitID = item.UnitID,
                    BSQty = item.BSQty,
                    WhsID = item.WhsID,
                    Gift = item.Gift
                });
            }
        }
    }
}
