using System;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.Model.Bill.Buy;

namespace D9.DAL.Bill.Buy
{
    /// <summary>
    /// 进货发票（MF_PchInvoiceBill / MF_PchInvoiceDetail / MF_PchInvoiceContent）：保存、引入单据的检查、审核
    /// </summary>
    public class BuyInvoiceDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void SaveBillindex(BuyInvoiceModel bill)
        {
            SaveBillIndex("UP_MF_SavePchInvoiceBill", bill);
        }

        /// <summary>
        /// 保存明细（按商品开票的行）和按单据开票的单据行
        /// </summary>
        public void SaveDetails(BuyInvoiceModel bill)
        {
            SaveBillDetails("UP_MF_SavePchInvoiceDetail", bill);
            for (int i = 0; i < bill.BillDetails.Count; i++)
            {
                IHashObject values = BaseInfoSql.ToParams(bill.BillDetails[i]);
                values["BillNo"] = bill.BillNo;
                values["RowNo"] = i + 1;
                Db.ExecuteProcedure("UP_MF_SavePchInvoiceContent", values);
            }
        }

        /// <summary>
        /// 检查发票引入的进货单据（未被删除、未被其他发票开完）；失败时 CustomData 为说明
        /// </summary>
        public IResultData CheckSourceBill(long billNo, int invoiceMode)
        {
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@InvoiceMode", invoiceMode);
            return CheckResult("UP_MF_CheckPchInvoiceSourceBill");
        }

        /// <summary>
        /// 业务日期是否在本期开始日期之前（已月结）
        /// </summary>
        public bool CheckIsMonthBalance(string billDate)
        {
            Db.AddParameter("@BillDate", billDate);
            return Db.ExecuteIntSQL("Select Count(1) from Ss_MonthProc Where Name='本期' and StartDate>@BillDate") == 1;
        }

        /// <summary>
        /// 发票是否已归档
        /// </summary>
        public bool CheckIsHistory(long billNo)
        {
            Db.AddParameter("@BillNo", billNo);
            return Db.ExecuteReturnValueProcedure("UP_MF_CheckPchInvoiceHistory") == 1;
        }

        /// <summary>
        /// 按商品开票：逐行检查开票数量、金额不超过进货明细未开票的部分
        /// </summary>
        public IResultData CheckDetails(BuyInvoiceModel bill)
        {
            foreach (BuyInvoiceDetail detail in bill.Details)
            {
                Db.AddParameter("@BillNo", bill.BillNo);
                Db.AddParameter("@PchBillNo", detail.PchBillNo);
                Db.AddParameter("@PchDID", detail.PchDID);
                Db.AddParameter("@InvoiceQty", detail.InvoiceQty);
                Db.AddParameter("@InvoiceTotal", detail.InvoiceTotal);
                IResultData result = CheckResult("UP_MF_CheckPchInvoiceDetail");
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            return Passed();
        }

        /// <summary>
        /// 按单据开票：逐张检查开票金额不超过进货单未开票的金额
        /// </summary>
        public IResultData CheckBillDetails(BuyInvoiceModel bill)
        {
            foreach (BuyInvoiceBillDetail detail in bill.BillDetails)
            {
                Db.AddParameter("@BillNo", bill.BillNo);
                Db.AddParameter("@PchBillNo", detail.PchBillNo);
                Db.AddParameter("@InvoiceTotal", detail.InvoiceTotal);
                IResultData result = CheckResult("UP_MF_CheckPchInvoiceBillDetail");
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            return Passed();
        }

        /// <summary>
        /// 可引入开票的进货/售货单据（条件：BtypeID、日期等）
        /// </summary>
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_MF_QueryPchInvoiceSourceBill", param);
        }

        /// <summary>
        /// 审核（Mode 1）或反审核（Mode 0）发票
        /// </summary>
        public void AuditInvoice(IHashObject param)
        {
            Db.ExecuteProcedure("UP_MF_AuditPchInvoice", param);
        }

        /// <summary>
        /// 发票的明细
        /// </summary>
        public DataTable GetGridData(int billNo)
        {
            Db.AddParameter("@BillNo", billNo);
            return Db.ExecuteSQL("SELECT * FROM MF_PchInvoiceDetail WHERE BillNo = @BillNo");
        }

        /// <summary>
        /// 执行检查过程：返回值 0 为通过，否则 CustomData 为过程给出的说明（@ErrMsg）
        /// </summary>
        private IResultData CheckResult(string procedureName)
        {
            string msg;
            int errCode = ExecuteWithErrMsg(procedureName, out msg);
            IResultData result = new ResultData();
            result.IsSuccess = errCode == 0;
            result.ErrorCode = errCode;
            if (!result.IsSuccess)
            {
                result.CustomData = string.IsNullOrEmpty(msg) ? string.Format("引入的单据检查未通过（错误码{0}）", errCode) : msg;
            }
            return result;
        }

        private static IResultData Passed()
        {
            IResultData result = new ResultData();
            result.IsSuccess = true;
            return result;
        }
    }
}
