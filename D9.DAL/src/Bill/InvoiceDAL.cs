/*
 * Builds every procedure and table name from the kind given by the subclass, so one class serves
 * both invoice kinds. For example, a subclass passing "Sell" calls UP_MF_SaveSellInvoiceBill and
 * reads MF_SellInvoiceDetail. Saving runs the header first and then SaveDetails, whose rows take
 * the bill's BillNo. The checks put their parameters on the shared Db before the call that runs
 * them. CheckResult turns a check procedure's return code and message into an IResultData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.Model.Bill;

namespace D9.DAL.Bill
{
    /// <summary>
    /// 发票（MF_&lt;种类&gt;InvoiceBill / Detail / Content，种类为进货 Pch、销售 Sell）：保存、引入单据的检查、审核
    /// </summary>
    public abstract class InvoiceDAL : BillParentDAL
    {
        /// <summary>
        /// 发票的种类，表名、过程名中的 Pch 或 Sell
        /// </summary>
        private readonly string kind;

        /// <summary>
        /// The kind is fixed by the subclass constructor and is used unchanged in every name built
        /// below.
        /// </summary>
        protected InvoiceDAL(string kind)
        {
            this.kind = kind;
        }

        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void SaveBillindex<Tdetail>(BillModel<Tdetail> bill) where Tdetail : BillDetail
        {
            SaveBillIndex("UP_MF_Save" + kind + "InvoiceBill", bill);
        }

        /// <summary>
        /// 保存明细（按商品开票的行）和按单据开票的单据行
        /// </summary>
        protected void SaveDetails<Tdetail, TbillDetail>(BillModel<Tdetail> bill, IList<TbillDetail> billDetails) where Tdetail : BillDetail
        {
            // The procedure-level detail rows are saved first. Each source-bill row is then saved
            // with a one-based RowNo, so three rows get 1, 2 and 3, and an empty list saves none.
            SaveBillDetails("UP_MF_Save" + kind + "InvoiceDetail", bill);
            for (int i = 0; i < billDetails.Count; i++)
            {
                IHashObject values = BaseInfoSql.ToParams(billDetails[i]);
                // BillNo and RowNo overwrite whatever ToParams produced for the row. BillNo is
                // read from the bill, so the header must already have been saved.
                values["BillNo"] = bill.BillNo;
                values["RowNo"] = i + 1;
                Db.ExecuteProcedure("UP_MF_Save" + kind + "InvoiceContent", values);
            }
        }

        /// <summary>
        /// 检查发票引入的单据（未被删除、未被其他发票开完）；失败时 CustomData 为说明
        /// </summary>
        public IResultData CheckSourceBill(long billNo, int invoiceMode)
        {
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@InvoiceMode", invoiceMode);
            // The two parameters added above are consumed by the procedure that CheckResult runs.
            return CheckResult("UP_MF_Check" + kind + "InvoiceSourceBill");
        }

        /// <summary>
        /// 业务日期是否在本期开始日期之前（已月结）
        /// </summary>
        public bool CheckIsMonthBalance(string billDate)
        {
            Db.AddParameter("@BillDate", billDate);
            // The result is true only when the count is 1. A bill dated on or after the current
            // period's StartDate matches no row and gives false.
            return Db.ExecuteIntSQL("Select Count(1) from Ss_MonthProc Where Name='本期' and StartDate>@BillDate") == 1;
        }

        /// <summary>
        /// 发票是否已归档
        /// </summary>
        public bool CheckIsHistory(long billNo)
        {
            Db.AddParameter("@BillNo", billNo);
            // The procedure's return value decides, not a result set: 1 means archived, and any
            // other value gives false.
            return Db.ExecuteReturnValueProcedure("UP_MF_Check" + kind + "InvoiceHistory") == 1;
        }

        /// <summary>
        /// 可引入开票的进货/售货单据（条件：BtypeID、日期等）
        /// </summary>
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_MF_Query" + kind + "InvoiceSourceBill", param);
        }

        /// <summary>
        /// 审核（Mode 1）或反审核（Mode 0）发票
        /// </summary>
        public void AuditInvoice(IHashObject param)
        {
            Db.ExecuteProcedure("UP_MF_Audit" + kind + "Invoice", param);
        }

        /// <summary>
        /// 发票的明细
        /// </summary>
        public DataTable GetGridData(int billNo)
        {
            Db.AddParameter("@BillNo", billNo);
            // The kind goes into the table name, while billNo stays a parameter.
            return Db.ExecuteSQL("SELECT * FROM MF_" + kind + "InvoiceDetail WHERE BillNo = @BillNo");
        }

        /// <summary>
        /// 执行检查过程：返回值 0 为通过，否则 CustomData 为过程给出的说明（@ErrMsg）
        /// </summary>
        protected IResultData CheckResult(string procedureName)
        {
            string msg;
            // ExecuteWithErrMsg runs the procedure with the parameters already put on Db and hands
            // back its return code and message.
            int errCode = ExecuteWithErrMsg(procedureName, out msg);
            IResultData result = new ResultData();
            result.IsSuccess = errCode == 0;
            result.ErrorCode = errCode;
            if (!result.IsSuccess)
            {
                // When there is no message, the text carries the code instead; for example, code 3
                // gives 引入的单据检查未通过（错误码3）.
                result.CustomData = string.IsNullOrEmpty(msg) ? string.Format("引入的单据检查未通过（错误码{0}）", errCode) : msg;
            }
            return result;
        }

        /// <summary>
        /// Builds a success result without touching the database; ErrorCode and CustomData keep
        /// their defaults.
        /// </summary>
        protected static IResultData Passed()
        {
            IResultData result = new ResultData();
            result.IsSuccess = true;
            return result;
        }
    }
}
