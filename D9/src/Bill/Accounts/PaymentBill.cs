/*
 * Runs the payment bill page, mirroring the receipt page except for its bill type, menu and the
 * AccountType value it exposes. Initialize computes grid heights from the CashAndBank setting and
 * the client height. New bills start from page parameters, and all posting goes through the shared
 * "PayRecBill" poster. Loading runs UP_PD_QueryPayRecBillData and reshapes the result tables in
 * billParams_OwnerLoadBilled. Unpaid-bill and reversal queries go to PayRecBillPostBLL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Accounts;
using D9.BLL.SysSet;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using D9.DAL.Bill;
using D9.DAL.Bill.Accounts;
using StructureMap;
using D9.BLL.Login;

namespace D9.Bill.Accounts
{
    [NeedLogin,Pluggable(@"PaymentBill")]
    public class PaymentBill : BillPageParent<PayRecBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // IsMul copies the IsDraft flag of the bill object held in Context under "bill".
            Context[@"IsMul"] = (this.Context[@"bill"] as IHashObject).GetValue<bool>(@"IsDraft");

            int UseAccount = ConfigData.GeteValue<int>(ConfigKey.CashAndBank, 1);
            // The raw CashAndBank setting is exposed as AccountType; 1 also switches on the split
            // layout below.
            Context[@"AccountType"] = UseAccount;
            #region 计算显示高度

            int wHeight = this.Context.GetClientHeight(700) - 155;
            // With setting 1 and a client height of 500, wHeight is 345. A third of that is 115,
            // which is raised to the 150 floor, leaving AccountHeight 195 and BillgridHeight 85.
            // Any other setting gives the grid all of wHeight and AccountHeight 0.
            int GridHeight = UseAccount == 1 ? wHeight / 3 : wHeight;
            GridHeight = GridHeight < 150 ? 150 : GridHeight;
            int AccountHeight = UseAccount == 1 ? wHeight - GridHeight : 0;
            int BillgridHeight = AccountHeight - 110;
            Context[@"AccountHeight"] = AccountHeight;
            Context[@"GridHeight"] = GridHeight;
            Context[@"BillgridHeight"] = BillgridHeight;
            Context[@"HistoryLimit"] = ConfigData.GeteValue<bool>(ConfigKey.启用录入单据密码权限控制, false); //获取录入修改历史单据密码控制是否启用
            #endregion

            Context[@"ShowBeforeARAPTotal"] = OperatorLimit.GetLimit(1711310);
            
            
        }

        [WebMethod]
        public override IResultData NewBill()
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            IHashObject bill = new HashObject();
            // Page parameters are copied into the new bill before NewBillInitData, so their values
            // are present when it runs. A null pageParams leaves the bill empty.
            if (pageParams != null)
                pageParams.CopyTo(bill);
            NewBillInitData(bill);
            result.Data = bill;
            return result;
        }

        public override BillType GetBillType()
        {
            return BillType.PaymentBill;
        }

        protected override IResultData SaveBillPost(PayRecBillModel bill)
        {
            // Normal, repeated and batch posts all use the poster named "PayRecBill", the same one
            // the receipt page uses.
            return BillPostManager.CreateInstall<D9.Model.Bill.Accounts.PayRecBillModel>("PayRecBill").Post(bill);
        }

        protected override IResultData AgainSaveBillPost(PayRecBillModel bill)
        {
            return BillPostManager.CreateInstall<D9.Model.Bill.Accounts.PayRecBillModel>("PayRecBill").AgainPost(bill);
        }

        protected override IResultData BillBatchPost(PayRecBillModel bill)
        {
            return BillPostManager.CreateInstall<D9.Model.Bill.Accounts.PayRecBillModel>("PayRecBill").BatchPost(bill);
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryPayRecBillData";
            // The handler is attached here so that the tables returned by the procedure are turned
            // into the bill object.
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // A null table array gives an empty bill rather than an indexing error.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }
            IHashObject billData = e.dtArry[0].DataTableFirstRowToObject() ?? new HashObject();
            billData[@"BillType"] = (int)GetBillType();
            billData[@"Details"] = e.dtArry[1].DataTableToObjectList();
            bool isCopy = pageParams != null && pageParams.ContainsKey(@"Type") && pageParams[@"Type"].ToString() == @"Copy" ? true : false;
            // Settlement rows from table 2 become PayRecDetails only when a third table exists and
            // the page was not opened with Type "Copy".
            if (e.dtArry.Length > 2 && !isCopy)
                billData[@"PayRecDetails"] = e.dtArry[2].DataTableToObjectList();            
            e.BillData = billData;
        }

        [WebMethod]
        public DataTable LoadNoPaidBill(IHashObject param)
        {
            // The client's PayRecType is replaced, which restricts the query to payment-type
            // unpaid bills.
            param[@"PayRecType"] = BillType.PaymentBill;
            return new PayRecBillPostBLL().LoadNoPaidBill(param);
        }

        [WebMethod]
        public IResultData CheckCanRetSettle(int billNo)
        {
            return new PayRecBillPostBLL().CheckCanRetSettle(billNo);
        }

        protected override int GetMenuId()
        {
            return (int)E_MenuID.付款单;
        }

        [Galbenia.Web.Ajax.WebMethodAttribute]
        public bool GetBillLimit(int menuID)
        {
            // User id 1 is granted the limit without any lookup.
            if (SessionManager.GetLoginUser().UserId == 1)
            { return true; }

            var menu = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            foreach (string operatorLimitID in menu.Keys.ToArray())
            {
                // A key counts when its text from index 5 on is exactly "10". For example,
                // "2301210" returns true, while a key shorter than five characters has no such
                // text. If nothing matches, the result is false.
                if (operatorLimitID.Substring(5) == "10")
                    return true;
            }
            return false;
        }
    }
}
