using D9.BLL.Vip;
using D9.DAL.Bill.Sale;
using D9.Model.Bill;


namespace D9.BLL.Bill.Sale
{
    /// <summary>
    /// 销售出库单的保存过账（过账管理按单据类型名 SaleBill 取得）
    /// </summary>
    [StructureMap.Pluggable("SaleBill")]
    public class SaleBillBLL : BillPost<SaleBillModel, SaleBillDetail>
    {
        protected override void SetDbHelper()
        {
            s_DAL.Db = Db;
        }

        SaleBillDAL s_DAL = new SaleBillDAL();

        /// <summary>
        /// 操作员是否可用这个往来单位（页面用它隐藏物流公司的名称）
        /// </summary>
        public bool HasBtypeLimit(int userID, long btypeID)
        {
            return new BillParentBLL().HasBtypeLimit(userID, btypeID);
        }

        protected override void BillIndexSave()
        {
            if (bill.VipCardID != 0)
            {
                // Points are worked out before the header is saved so that ExchangeCent is already
                // set on the saved row; the score record needs the header's BillNo.
                Model.Vip.BillScore score = ScoreWayManager.GetIntegral<SaleBillModel>(bill.VipCardID, bill);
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
            // Receiving accounts are saved only when IsAccounts is 1.
            if (bill.IsAccounts == 1)
            {
                s_DAL.BillMulAccountSave(bill);
            }
        }

        protected override string AutoCreateComment()
        {
            return string.Format("销售【{0}】等给【{1}】：{2}",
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
            // The logistics company is optional; when one is chosen it must exist.
            CheckBtype(bill.LogistBtypeID, 0);
            return true;
        }

        public override bool CheckRelation()
        {
            // Member-card checks run only for a posted bill, not a draft, and only when a card is
            // set.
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
            foreach (SaleBillDetail item in bill.Details)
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

        protected override void GetCheckDetailList()
        {
            auditCheckBill = new Model.Bill.BillAuditCheck()
            {
                Total = bill.Total,
                PayRecTotal = bill.PayRecTotal
            };
            // One check entry per line, so the audit conditions on gifts and prices can see them.
            foreach (SaleBillDetail item in bill.Details)
            {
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

        protected override decimal GetVipCardChangeCent()
        {
            // Net points change: points earned less points spent.
            return bill.ExchangeCent - bill.DeductionCent;
        }

        protected override decimal GetVipCardChangeTotal()
        {
            // Net total change: the amount spent after the privilege.
            return bill.Total - bill.Privilege;
        }
    }
}
