/*
 * Saves payment and receipt bills: the header, the settlement accounts, and the business bills
 * they settle, each saved after the header has set BillNo. It also queries unsettled bills and the
 * red mark of a posted bill.
 */
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 付款单、收款单（MF_PayRecBill，按 BillTypeID 区分）的保存：表头、结算账户、结算到的往来单据（MF_PayRecList）；
    /// 未结算单据和能否回款结算的查询
    /// </summary>
    public class PayRecBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(PayRecBillModel bill)
        {
            SaveBillIndex("UP_MF_SavePayRecBill", bill);
        }

        /// <summary>
        /// 保存结算账户（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(PayRecBillModel bill)
        {
            SaveBillDetails("UP_MF_SavePayRecDetail", bill);
        }

        /// <summary>
        /// 保存结算到的往来单据：每行的字段和本单的单号、类型作参数
        /// </summary>
        public void PayRecListSave(PayRecBillModel bill)
        {
            // Each settled bill is written by its own procedure call; an empty list writes
            // nothing.
            foreach (PayRecDetailModel detail in bill.PayRecDetails)
            {
                IHashObject values = BaseInfoSql.ToParams(detail);
                // These two entries replace any values of the same name taken from the detail, so
                // every row is tied to this bill. For a new bill this needs BillIndexSave to have
                // run first.
                values["PayRecBillNo"] = bill.BillNo;
                values["PayRecType"] = bill.BillType;
                Db.ExecuteProcedure("UP_MF_SavePayRecList", values);
            }
        }

        /// <summary>
        /// 未结算的往来单据：页面的参数（PayRecType、BtypeID 等）作过程的参数
        /// </summary>
        public DataTable QueryNoPaidBill(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_PD_NoPaidBillSelect", param);
        }

        /// <summary>
        /// 已过账的收付款单的红字标记（0 正常），单据未过账或不存在时为 null
        /// </summary>
        public object QueryPostedRed(long billNo)
        {
            Db.AddParameter("@BillNo", billNo);
            // IsDraft=0 limits the lookup to posted bills, and TOP 1 reads a single row.
            DataTable table = Db.ExecuteSQL("SELECT TOP 1 Red FROM MF_PayRecBill WHERE BillNo=@BillNo AND IsDraft=0");
            // The column value is returned as it is, with no conversion.
            return table.Rows.Count == 0 ? null : table.Rows[0]["Red"];
        }
    }
}
