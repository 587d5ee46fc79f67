/*
 * Sets up the TransfersBill page on BillPageParent. It supplies the bill type and menu id and
 * names UP_PD_TransfersBill as the loading procedure.
 */
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Accounts;
using D9.Common;
using D9.DAL.Bill.Accounts;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using StructureMap;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.BLL.Login;
using D9.BLL.SysSet;
namespace D9.Bill.Accounts
{
    [NeedLogin,Pluggable(@"TransfersBill")]
    public class TransfersBill : BillPageParent<TransfersBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.TransfersBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            // Unlike the other account bills in this folder, no OwnerLoadBilled handler is
            // attached, so this class does not reshape the loaded tables itself.
            billParams.ProcedureName = "UP_PD_TransfersBill";
        }

        protected override int GetMenuId()
        {
            return (int)E_MenuID.转账单;
        }
    }
}
