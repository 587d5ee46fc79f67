/*
 * Bill page registered under the key BizCredence. It reports its bill type and names the stored
 * procedure that loads the bill. It also attaches billParams_OwnerLoadBilled, which turns the
 * first row of the first result table into the bill header and the second table into its Details
 * list.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using D9.Model.Bill;
using D9.Model.BaseInfo;
using D9.Common;
using StructureMap;
using D9.Interface.BLL;
using D9.BLL.Bill;
using D9.Model.Bill.Accounts;

namespace D9.Bill.Accounts
{
    [NeedLogin]
    [Pluggable("BizCredence")]
    public class BizCredenceBill : BillPageParent<BizCredenceModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.BizCredence;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_BizCredenceBill";
            billParams.OwnerLoadBilled += billParams_OwnerLoadBilled;
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // With no result tables, the page gets an empty bill with neither BillType nor
            // Details.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }
            var resultHashObj = DbHelper.DataTableFirstRowToObject(e.dtArry[0]);
            // An empty header table still yields a bill, tagged with BillType and holding whatever
            // the second table returns.
            if (resultHashObj == null)
            {
                resultHashObj = new HashObject();
            }
            IHashObject hashObject = resultHashObj;
            hashObject["BillType"] = (int)BillType.BizCredence;
            hashObject["Details"] = DbHelper.DataTableToObjectList(e.dtArry[1]);
            e.BillData = hashObject;
        }


        protected override int GetMenuId()
        {
            return 3513;
        }
    }
}
