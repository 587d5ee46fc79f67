/*
 * Handles sales-order saves and confirmation on BillPost. Header and detail saves go to one
 * SaleOrderBillDAL. BillIndexSave records in draft whether the saved order may be confirmed, and
 * ConfirmBill later reads that flag on the same instance. ConfirmBill marks the order effective by
 * BillCode when draft and IsCanPost(false) both allow it. Any exception becomes a successful
 * result that reports the confirmation failure. The header checks replace the base header check
 * instead of extending it.
 */
using System;
using Galbenia.Web.Script;
using D9.DAL.Bill.Sale;
using D9.Interface.Model;
using D9.Model.Bill;

namespace D9.BLL.Bill.Sale
{
    /// <summary>
    /// 销售订单的保存和确认生效（过账管理按单据类型名 SaleOrderBill 取得），同采购订单
    /// </summary>
    [StructureMap.Pluggable("SaleOrderBill")]
    public class SaleOrderBillBLL : BillPost<SaleOrderBillModel, SaleOrderBillDetail>
    {
        private SaleOrderBillDAL m_DAL = new SaleOrderBillDAL();

        /// <summary>
        /// Set on each header save; ConfirmBill reads it later in the same instance.
        /// </summary>
        private bool draft = true;

        protected override void SetDbHelper()
        {
            m_DAL.Db = Db;
        }

        protected override void BillIndexSave()
        {
            m_DAL.BillIndexSave(bill);

            // Example: IsDraft 1 with AuditStatus Auditing ends as false after the next step, so a
            // draft already under audit is not confirmed. IsDraft 0 is false from the start.
            draft = bill.IsDraft == 1;
            if (bill.AuditStatus == (int)AuditStatus.Auditing || bill.AuditStatus == (int)AuditStatus.Inital)
            {
                draft = false;
            }
        }

        protected override void BillDetailSave()
        {
            m_DAL.BillDetailSave(bill);
        }

        /// <summary>
        /// 确认生效：保存的草稿订单可以不经审核时，按单据编号改为已生效（页面的取消生效改回草稿）
        /// </summary>
        public override void ConfirmBill(IResultData result)
        {
            try
            {
                // When draft is false or IsCanPost(false) refuses, result is left exactly as it
                // came in.
                if (draft && IsCanPost(false))
                {
                    m_DAL.UpdateConfirmStatus(bill.BillCode, 0);
                    result.IsSuccess = true;
                    // Keeps any hash object already in CustomData and only adds the msg key to it.
                    if (result.CustomData == null)
                    {
                        result.CustomData = new HashObject();
                    }
                    (result.CustomData as IHashObject)["msg"] = string.Format("单据【{0}】确认生效成功", bill.BillCode);
                }
            }
            catch (Exception ex)
            {
                // The order itself was saved: success, with Step 2 and errCode 2 telling that the
                // confirmation failed.
                IHashObject obj = new HashObject();
                obj["Step"] = 2;
                obj["errCode"] = 2;
                obj["msg"] = string.Format("单据【{0}】保存成功\n确认生效过程中发生异常：{1}", bill.BillCode, ex.Message);
                result.IsSuccess = true;
                result.CustomData = obj;
            }
        }

        protected override bool CheckBillIndex()
        {
            // base.CheckBillIndex is not called. The bill-code, employee, department, counterparty
            // and warehouse checks here stand in for it, and the warehouse is passed 2 where the
            // other bills pass 1.
            if (!CheckBillCode())
                return false;
            CheckEtype(bill.ElyID);
            CheckDtype(bill.DeptID);
            CheckBtype(bill.BTypeID, 1);
            CheckKtype(bill.WhsID, 2);
            return true;
        }

        protected override bool CheckDetails()
        {
            // Only goods are checked per line; unlike the stock bills, there are no location or
            // property checks.
            if (!base.CheckDetails())
                return false;
            foreach (SaleOrderBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
            }
            return true;
        }

        protected override string AutoCreateComment()
        {
            return string.Format("销售订货【{0}】等给【{1}】：{2}",
                bill.Details[0].GoodsName, bill.BTypeName, bill.ElyName);
        }

        protected override void GetCheckDetailList()
        {
            // Only Total is set, without PayRecTotal, followed by one entry per detail line.
            auditCheckBill = new BillAuditCheck()
            {
                Total = bill.Total
            };
            foreach (SaleOrderBillDetail item in bill.Details)
            {
                auditCheckBill.listCheckDetail.Add(new BillAuditCheckDetail()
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
