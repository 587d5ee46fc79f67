using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 应收应付增加、减少单（MF_ARAPBill，按 BillTypeID 区分四种单据）的保存：表头、明细
    /// </summary>
    public class ARAPBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(ARAPBillModel bill)
        {
            SaveBillIndex("UP_MF_SaveARAPBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(ARAPBillModel bill)
        {
            SaveBillDetails("UP_MF_SaveARAPDetail", bill);
        }
    }
}
