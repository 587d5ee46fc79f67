/*
 * Purchase invoice page. The base page calls it to set up new bills as pending invoices in
 * workflow mode and to build loaded bills from a header, invoice details and optional source-bill
 * details. It publishes audit and anti-audit rights, the detail panel height and a history setting
 * in Context. Web methods pass invoice queries and anti-audit to the BLL and check a menu right.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using StructureMap;
using System;
using System.Linq;
using D9.Cache;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Buy;
using D9.Model.Bill.Sale;
using D9.BLL.Bill.Sale;
using D9.BLL.Bill.Buy;
using D9.BLL.Login;
using System.Data;
using D9.BLL;

namespace D9.Bill.Buy
{
    public class BuyInvoice : BillPageParent<BuyInvoiceModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // This reads Context["bill"], so it must run after base.Initialize. Detail mode gives
            // the panel 260; any other mode hides it with 0.
            Context["PanelHeight"] = (Context["bill"] as HashObject).GetValue<int>("InvoiceMode") == Convert.ToInt32(InvoiceMode.Detail) ? 260 : 0;
            Context["HistoryLimit"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.GB124);
        }

        public override BillType GetBillType()
        {
            return BillType.PchInvoiceBill;
        }
        protected override Int32 GetMenuId()
        {
            return 3548;
        }
        protected override void NewBillInitData(IHashObject bill)
        {
            base.NewBillInitData(bill);
            //待开发票
            bill["InvoiceType"] = Convert.ToInt32(InvoiceType.ToDevelop);
            //单据模式
            bill["InvoiceMode"] = Convert.ToInt32(InvoiceMode.Workflow);
        }
        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryBuyInvoiceData";
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }

            IHashObject model = DbHelper.DataTableFirstRowToObject(e.dtArry[0]) ?? new HashObject();

            model["BillType"] = (Int32)GetBillType();
            model["Details"] = DbHelper.DataTableToObjectList(e.dtArry[1]);
            if (e.dtArry.Length > 2)
            {
                // The third table is stored under BillDetails, where the other bill pages here use
                // MulAccount.
                model["BillDetails"] = DbHelper.DataTableToObjectList(e.dtArry[2]);
            }

            e.BillData = model;
        }
        protected override void BindLimit()
        {
            base.BindLimit();
            var isAudit = D9.BLL.Login.OperatorLimit.GetLimit(1630310); //审核权限
            var isAntiAudit = D9.BLL.Login.OperatorLimit.GetLimit(1630410); //反审核权限
            var otherLimit = new HashObject();
            otherLimit["Audit"] = isAudit;
            otherLimit["AntiAudit"] = isAntiAudit;
            Context["AuditLimits"] = otherLimit;
        }

        [WebMethod]
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            // The caller's InvoiceBillType is always overwritten before the query, so this
            // endpoint only returns purchase invoices.
            param["InvoiceBillType"] = BillType.PchInvoiceBill;
            return new BuyInvoiceBLL().GetInvoiceBillData(param);
        }

        [WebMethod]
        public void AntiAudit(int billNo, string billDate, int invoiceMode)
        {
            new BuyInvoiceBLL().AntiAudit(billNo, billDate, invoiceMode);
        }

        [WebMethod]
        public DataTable GetGridData(int billNo)
        {
            return new BuyInvoiceBLL().GetGridData(billNo);
        }
        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            // Gets the limit keys the user holds for the one menu. Any key whose text from index 5
            // onward is exactly "10" grants the right; for example, "1630410" gives "10" and
            // returns true.
            var limitItems = OperatorLimit.GetLimit(0, new int[] { menuID }).Keys.ToArray();
            foreach (var limitItem in limitItems)
            {
                var tempLimitCode = limitItem.Substring(5);
                if ((tempLimitCode) == "10")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
