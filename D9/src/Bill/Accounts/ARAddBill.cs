/*
 * Page for adding accounts-receivable bills, shown only after login and registered under
 * "ARAddBill". The base page asks it for its bill type and menu id. It loads through the shared
 * ARAP procedure and sends single and batch saves to the shared "ARAPBill" poster.
 */
using Galbenia;
using Galbenia.Web.Script;
using D9.BLL.Bill;
using D9.BLL.Bill.Accounts;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using StructureMap;
using System;
namespace D9.Bill.Accounts
{
    [NeedLogin]
    [Pluggable("ARAddBill")]
    public class ARAddBill : BillPageParent<ARAPBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.ARAddBill;
        }

        protected override D9.Interface.Model.IResultData SaveBillPost(ARAPBillModel bill)
        {
            // Post saves one bill. BillBatchPost below sends the same model to BatchPost on a
            // separate poster instance.
            return BillPostManager.CreateInstall<ARAPBillModel>("ARAPBill").Post(bill);
        }

        protected override D9.Interface.Model.IResultData BillBatchPost(ARAPBillModel bill)
        {
            return BillPostManager.CreateInstall<ARAPBillModel>("ARAPBill").BatchPost(bill);
        }
        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_MF_ArAPLoadBill";
        }
        protected override Int32 GetMenuId()
        {
            return 3510;
        }
    }
}
