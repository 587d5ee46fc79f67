/*
 * Sets up the OtherMoneyBill page. Initialize adds the WX sub-merchant number to the context.
 * Loading runs UP_MF_QueryFeeRecBill, with a handler that builds one bill object from the result
 * tables. Posting and the remaining behaviour are not overridden here.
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
using D9.Model.SysSet;

namespace D9.Bill.Accounts
{
    [NeedLogin,Pluggable(@"OtherMoneyBill")]
    public class OtherMoneyBill : BillPageParent<OtherMoneyBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context[@"SubMchID"] = WXConfigData.GeteValue<string>(WXConfigKey.可用付收款授权子商户号, "");
            
        }

        public override BillType GetBillType()
        {
            return BillType.OtherMoneyBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_MF_QueryFeeRecBill";
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // If no tables come back, the page gets an empty bill instead of an indexing error.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }
            // Table 0 gives the header row, or an empty hash if there are no rows, and table 1
            // gives the detail lines. A third table, when present, becomes MulAccount whether or
            // not the page was opened as a copy.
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
            return (int)E_MenuID.其它应收应付单;
        }
    }
}
