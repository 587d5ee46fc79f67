/*
 * Page for cash bills, shown only after login. It loads through its own procedure and attaches a
 * handler that reshapes the returned tables into one bill object. The header comes from the first
 * row of the first table and the detail lines from the second table. When a third table is
 * present, it becomes a list of multiple accounts.
 */
using Galbenia;
using Galbenia.Web.Script;
using D9.BLL.Bill.Accounts;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using StructureMap;
using System;

namespace D9.Bill.Accounts
{

    [NeedLogin]
    [Pluggable("CashBill")]
    public class CashBill : BillPageParent<CashBillModel>
    {

        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.CashBill;
        }
        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_CashBill";

            //处理数据
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // With no tables, the page gets an empty bill instead of null.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }

            // If the header table has no rows, an empty object is used, so the keys below are
            // still written.
            IHashObject model = DbHelper.DataTableFirstRowToObject(e.dtArry[0]) ?? new HashObject();

            model["BillType"] = (Int32)GetBillType();
            //单身
            model["Details"] = DbHelper.DataTableToObjectList(e.dtArry[1]);
            //多账号

            if (e.dtArry.Length > 2)
            {
                // dtArry[1] above is read without a length check, so a non-null result needs at
                // least two tables. Only the third table is optional.
                model["MulAccount"] = DbHelper.DataTableToObjectList(e.dtArry[2]);
            }

            e.BillData = model;
        }
        protected override Int32 GetMenuId()
        {
            return 3505;
        }
    }
}
