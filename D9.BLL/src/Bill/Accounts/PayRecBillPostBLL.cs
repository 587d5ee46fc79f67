/*
 * Fills in the BillPost steps for payment and receipt bills and answers two page queries. A save
 * writes the index and details through a private PayRecBillPostDAL, then writes the settlement
 * list. The checks add a trading-unit check and a per-detail account check whose caption depends
 * on the bill type. LoadNoPaidBill and CheckCanRetSettle each re-point the same dal at their own
 * connection before querying.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.Bill.Accounts;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 付款单、收款单的保存过账：两个页面都按名称 PayRecBill 取得它，单据类型（BillType）由页面的单据带来；
    /// 页面的未结算单据查询和回款结算前的检查
    /// </summary>
    [StructureMap.Pluggable("PayRecBill")]
    public class PayRecBillPostBLL : BillPost<PayRecBillModel, PayRecBillDetailModel>
    {
        private PayRecBillPostDAL dal = new PayRecBillPostDAL();

        protected override void SetDbHelper()
        {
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

        protected override void Save()
        {
            // The base save runs first and the settlement list is written after it; if base.Save
            // throws, PayRecListSave is never reached.
            base.Save();
            dal.PayRecListSave(bill);
        }

        protected override string AutoCreateComment()
        {
            // The caption of the bill's own type (收款单 or 付款单) leads the comment.
            EnumDescription type = EnumDescription.GetField((BillType)bill.BillType);
            return string.Format("{0}【{1}】：{2}", type == null ? string.Empty : type.EnumCaption, bill.BTypeName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            CheckBtype(bill.BTypeID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Only GatheringBill gives 收款账户; every other BillType value falls through to 付款账户.
            string caption = bill.BillType == (int)BillType.GatheringBill ? "收款账户" : "付款账户";
            foreach (PayRecBillDetailModel item in bill.Details)
            {
                CheckBillFinance(item.FinanceID, caption, item.FinanceName);
            }
            return true;
        }

        /// <summary>
        /// 未结算的往来单据（页面的参数，PayRecType 为付款单或收款单）
        /// </summary>
        public DataTable LoadNoPaidBill(IHashObject param)
        {
            DataTable table = null;
            CreateDbHelper(db =>
            {
                dal.Db = db;
                table = dal.QueryNoPaidBill(param);
            });
            return table;
        }

        /// <summary>
        /// 能否回款结算：单据已过账，且未被红字反冲，也不是红字反冲单
        /// </summary>
        public IResultData CheckCanRetSettle(long billNo)
        {
            object red = null;
            CreateDbHelper(db =>
            {
                dal.Db = db;
                red = dal.QueryPostedRed(billNo);
            });
            // red is null when no posted bill is found, and 0 means posted and not red-reversed.
            // Example: red 0 gives success with no message, red 1 gives failure with the
            // red-reversal message, and null gives failure with the not-posted message.
            ResultData result = new ResultData { IsSuccess = red != null && Convert.ToInt32(red) == 0 };
            if (red == null)
            {
                result.Msg = "单据未过账，不能回款结算！";
            }
            else if (!result.IsSuccess)
            {
                result.Msg = "单据已红字反冲，不能回款结算！";
            }
            return result;
        }
    }
}
