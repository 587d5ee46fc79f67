/*
 * Page for adding accounts-payable bills, shown only after login and registered for lookup under
 * "APAddBill". The base bill page does the work and calls back here for the bill type, menu id and
 * load procedure. Single and batch saves both go to the poster the manager creates for "ARAPBill",
 * which the other three ARAP pages share.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using D9.DAL.Bill.Accounts;
using D9.BLL.Bill;
using D9.BLL.Bill.Accounts;
using Galbenia;
using D9.Interface;
using D9.Interface.Model;

namespace D9.Bill.Accounts
{
     [NeedLogin]
     [Pluggable("APAddBill")]
    public class APAddBill : BillPageParent<ARAPBillModel>
    {
         public override void Initialize()
         {
             base.Initialize();
         }

         public override BillType GetBillType()
         {
             return BillType.APAddBill;
         }

        protected override IResultData SaveBillPost(ARAPBillModel bill)
         {
              return BillPostManager.CreateInstall<ARAPBillModel>("ARAPBill").Post(bill);
         }

        protected override IResultData BillBatchPost(ARAPBillModel bill)
        {
            return BillPostManager.CreateInstall<ARAPBillModel>("ARAPBill").BatchPost(bill);
        }
         protected override void LoadBill(LoadBillParams billParams)
         {
             // Only the procedure name is set. No OwnerLoadBilled handler is attached, so this
             // class does not reshape the tables that load returns.
             billParams.ProcedureName = "UP_MF_ArAPLoadBill";
         }
         protected override Int32 GetMenuId()
         {
             return 3511;
         }
    }
}
