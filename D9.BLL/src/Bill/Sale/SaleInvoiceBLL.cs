/*
 * Holds the sales-invoice logic built on BillPost. Header and detail saves go to one
 * SaleInvoiceDAL, whose Db SetDbHelper sets. Three public methods run through CreateDbHelper, and
 * each first points that same DAL at the helper's db. AntiAudit runs three refusal checks in a
 * fixed order and calls AuditInvoice only when all of them pass.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.Bill.Sale;
using D9.Interface.Model;
using D9.Model.Bill.Sale;
using StructureMap;

namespace D9.BLL.Bill.Sale
{
    /// <summary>
    /// 销售发票业务类：保存过账（过账管理按单据类型名 SellInvoiceBill 取得），引入单据、反审核、明细
    /// </summary>
    [PluggableAttribute("SellInvoiceBill")]
    public class SaleInvoiceBLL : BillPost<SaleInvoiceModel, SaleInvoiceDetail>
    {
        /// <summary>
        /// Shared by the save hooks and the public methods; each CreateDbHelper callback resets its
        /// Db.
        /// </summary>
        private SaleInvoiceDAL dal = new SaleInvoiceDAL();

        protected override void SetDbHelper()
        {
            dal.Db = Db;
        }

        /// <summary>
        /// 保存表头
        /// </summary>
        protected override void BillIndexSave()
        {
            dal.SaveBillindex(bill);
        }

        /// <summary>
        /// 保存明细
        /// </summary>
        protected override void BillDetailSave()
        {
            dal.SaveDetails(bill);
        }

        /// <summary>
        /// 按售货单开票引入单据：往来单位为空时按 0
        /// </summary>
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            DataTable dt = new DataTable();
            // Convert.ToString turns a null value into an empty string, so both null and blank
            // become 0 before the query.
            if (Convert.ToString(param["BtypeID"]) == "")
                param["BtypeID"] = 0;

            // dt is assigned inside the callback. If the callback does not run, the new empty
            // table is returned.
            CreateDbHelper(db =>
            {
                dal.Db = db;
                dt = dal.GetInvoiceBillData(param);
            });
            return dt;
        }

        /// <summary>
        /// 发票反审核：已归档、已月结或引入单据检查不通过时不能反审核
        /// </summary>
        public void AntiAudit(int billNo, string billDate, int invoiceMode)
        {
            CreateDbHelper(db =>
            {
                dal.Db = db;
                // The checks run in order, so an archived invoice is reported as archived even
                // when its month is also closed.
                if (dal.CheckIsHistory(billNo))
                {
                    throw new Exception("已归档的发票不能反审核！");
                }
                if (dal.CheckIsMonthBalance(billDate))
                {
                    throw new Exception("已月结存的发票不能反审核！");
                }
                // A failed source-bill check throws with its CustomData text as the exception
                // message.
                IResultData result = dal.CheckSourceBill(billNo, invoiceMode);
                if (!result.IsSuccess)
                {
                    throw new Exception(result.CustomData.ToString());
                }

                // Reached only when all three checks pass; the DAL gets BillNo and Mode 0 through
                // a hash object.
                IHashObject param = new HashObject();
                param["BillNo"] = billNo;
                param["Mode"] = 0;
                dal.AuditInvoice(param);
            });
        }

        /// <summary>
        /// 取指定发票的明细数据
        /// </summary>
        public DataTable GetGridData(int billNo)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                dal.Db = db;
                dt = dal.GetGridData(billNo);
            });
            return dt;
        }
    }
}
