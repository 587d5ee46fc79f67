/*
 * Validates and saves a sale return bill by overriding hooks of the generic BillPost base, which
 * decides when each hook runs. Every save hook passes the current bill to one shared
 * SaleBackBillDAL. When a member card is set, points are worked out and stored on the bill before
 * its index row is written, and the score record is saved afterwards. Each check hook runs the
 * base check first, then adds checks on parties, warehouses, goods and the finance account.
 */
using System;
using D9.BLL.Vip;
using D9.DAL.Bill.Sale;
using D9.Model;
using D9.Model.Bill.Sale;


namespace D9.BLL.Bill.Sale
{
   /// <summary>
   /// Registers this class with StructureMap under the name SaleBackBill.
   /// </summary>
   [StructureMap.Pluggable("SaleBackBill")]
   public class SaleBackBillBLL : BillPost<SaleBackBillModel, SaleBackBillDetail>
    {
        /// <summary>
        /// Points the DAL at the base class's Db so its writes go through the same database helper.
        /// </summary>
        protected override void SetDbHelper()
        {
            s_DAL.Db = Db;
        }

        SaleBackBillDAL s_DAL = new SaleBackBillDAL();
        protected override void BillIndexSave()
        {
            // ExchangeCent is set before BillIndexSave so the index row holds the points; a
            // score.Cent of 12.5 gives ExchangeCent 12.5.
            if (bill.VipCardID != 0)
            {
                Model.Vip.BillScore score = ScoreWayManager.GetIntegral<Model.Bill.Sale.SaleBackBillModel>(bill.VipCardID, bill);
                bill.ExchangeCent = (decimal)score.Cent;
                s_DAL.BillIndexSave(bill);
                s_DAL.SaveBillScore(score, bill);
            }
            else
                s_DAL.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            s_DAL.BillDetailSave(bill);
        }

        protected override void BillSerialSave()
        {
            s_DAL.SerialSave(bill);
        }

        protected override void BillMulAccountSave()
        {
            // Multi-account rows are written only when IsAccounts is 1; any other value skips
            // them.
            if (bill.IsAccounts == 1)
            {
                s_DAL.BillMulAccountSave(bill);
            }
        }

        protected override string AutoCreateComment()
        {
            // Reads Details[0], so it relies on the bill having at least one detail line.
            return string.Format("销售退货【{0}】等给【{1}】：{2}",
                                bill.Details[0].GoodsName,
                                bill.BTypeName,
                                bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            CheckBtype(bill.BTypeID, 1);
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        public override bool CheckRelation()
        {
            
            // With C110 unset the default 1 applies, so any detail whose SellDID is 0 fails the
            // check at once, before the member-card and base checks.
            int detailSellRequiered = BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.C110, 1, OSDb);
            if (detailSellRequiered != 0)
            {
                foreach (SaleBackBillDetail detail in bill.Details)
                {
                    if (detail.SellDID == 0)
                    {
                        return false;
                    }
                }
            }
            // Drafts skip the member-card checks.
            if (bill.IsDraft == 0 && bill.VipCardID != 0)
            {
                // The points worked out are not used here; only the member-card checks decide the
                // outcome.
                ScoreWayManager.GetIntegral<Model.Bill.Sale.SaleBackBillModel>(bill.VipCardID, bill);
                CheckVipCard(bill.VipCardID);
            }
            return base.CheckRelation();
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (SaleBackBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName,0);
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
            // Only the bill total and the paid or received total go into the audit check.
            auditCheckBill = new Model.Bill.BillAuditCheck()
            {
                Total = bill.Total,
                PayRecTotal = bill.PayRecTotal
            };
        }

        protected override decimal GetVipCardChangeCent()
        {
            // Net points change; DeductionCent 50 and ExchangeCent 20 give 30.
            return bill.DeductionCent - bill.ExchangeCent;
        }

        protected override decimal GetVipCardChangeTotal()
        {
            // Privilege 10 and Total 100 give -90.
            return bill.Privilege - bill.Total;
        }
    }
}
