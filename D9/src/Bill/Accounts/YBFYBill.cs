/*
 * Sets up the page registered as "GeneralBill" through YBFYBill. Loading runs
 * UP_MF_QueryYBFYBillData, and a handler builds one bill object from the result tables, tagged
 * with BillType.GeneralBill.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Bill.Accounts;
using D9.Interface.Model;
using D9.BLL;
using D9.Common;
using D9.Model;
using D9.Model.Bill.Accounts;
using D9.Model.Bill;
using D9.BLL.Bill;
using StructureMap;
using D9.BLL.SysSet;

namespace D9.Bill.Accounts
{
    [NeedLogin,Pluggable(@"GeneralBill")]
    public class YBFYBill : BillPageParent<YBFYBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.GeneralBill;            
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_MF_QueryYBFYBillData";
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // A null table array yields an empty bill.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }

            // The header comes from table 0's first row, or an empty hash if there are no rows.
            // Detail lines come from table 1, and MulAccount comes from table 2 whenever it
            // exists, copy or not.
            IHashObject billData = e.dtArry[0].DataTableFirstRowToObject() ?? new HashObject();
            billData[@"BillType"] = (int)GetBillType();
            billData[@"Details"] = e.dtArry[1].DataTableToObjectList();
            bool isCopy = pageParams != null && pageParams.ContainsKey(@"Type") && pageParams[@"Type"].ToString() == @"Copy" ? true : false;
            if (e.dtArry.Length > 2)
                billData["MulAccount"] = e.dtArry[2].DataTableToObjectList();
            e.BillData = billData;
        }

        protected override int GetMenuId()
        {
            return (int)E_MenuID.一帮费用单;
        }
    }
}
