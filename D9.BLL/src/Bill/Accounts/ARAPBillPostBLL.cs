/*
 * Supplies the bill-specific steps of the BillPost save-and-post flow for receivable and payable
 * adjustment bills. A private ARAPBillPostDAL writes the index and details. The overridden checks
 * add a trading-unit check and a per-detail account check, each run only after the base check
 * passes.
 */
using D9.DAL.Bill.Accounts;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 应收增加、应收减少、应付增加、应付减少单的保存过账：四个页面都按名称 ARAPBill 取得它，
    /// 单据类型（BillType）由页面的单据带来
    /// </summary>
    [StructureMap.Pluggable("ARAPBill")]
    public class ARAPBillPostBLL : BillPost<ARAPBillModel, ARAPBillDetailModel>
    {
        private ARAPBillPostDAL dal = new ARAPBillPostDAL();

        /// <summary>
        /// Points the private DAL at the base class's Db; the save overrides use dal and depend on
        /// this having run first.
        /// </summary>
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

        protected override string AutoCreateComment()
        {
            // The caption of the bill's own type (应收增加 ...) leads the comment.
            EnumDescription type = EnumDescription.GetField((BillType)bill.BillType);
            // A BillType with no enum entry gives null and an empty caption, so the comment reads
            // 【X】：Y for BTypeName X and ElyName Y.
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
            foreach (ARAPBillDetailModel item in bill.Details)
            {
                CheckBillFinance(item.FinanceID, "科目", item.FinanceName);
            }
            return true;
        }
    }
}
