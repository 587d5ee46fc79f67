/*
 * Sale invoice bill page on BillPageParent. It fixes the bill type and menu id, gives new bills a
 * default invoice type and mode, and loads saved bills through a stored procedure whose result
 * tables are mapped into one bill object. Its web methods pass invoice queries, grid loads and
 * anti-audit on to SaleInvoiceBLL. Initialize reads InvoiceMode from the "bill" value that
 * base.Initialize is expected to have placed in Context.
 */
using System.Data;
using System.Linq;
using D9.BLL;
using D9.BLL.Bill.Sale;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using D9.Report.Sale;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.Bill;

namespace D9.Bill.Sale
{
    [NeedLogin]
    public class SaleInvoice : BillPageParent<D9.Model.Bill.Sale.SaleInvoiceModel>
    {
        public override void Initialize()
        {
           base.Initialize();
            // Invoice mode 2 gets a panel height of 260; every other mode sets it to 0.
            this.Context["PanelHeight"] = (this.Context["bill"] as HashObject).GetValue<int>("InvoiceMode") == 2 ? 260 : 0;
            this.Context["HistoryLimit"] = ConfigData.GeteValue<bool>(D9.Model.ConfigKey.只允许提取有调价权限的员工的单据,false);
           
        }

        
        public override BillType GetBillType()
        {
            return BillType.SellInvoiceBill;
        }

        protected override int GetMenuId()
        {
            return 3547;
        }
        protected override void NewBillInitData(IHashObject bill)
        {
            base.NewBillInitData(bill);
            bill["InvoiceType"] = 1;
            bill["InvoiceMode"] = 3;

        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QuerySaleInvoiceData";
            // The handler builds e.BillData once the procedure has returned its tables.
            billParams.OwnerLoadBilled += billParams_OwnerLoadBilled;
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // When there are no result tables, the bill is left as an empty object.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }
            // Table 0 is the header row (an empty object if it has no rows), table 1 holds the
            // details, and an optional table 2 becomes BillDetails.
            IHashObject dataRead = DbHelper.DataTableFirstRowToObject(e.dtArry[0]) ?? new HashObject();
            dataRead["BillType"] = (int)GetBillType();
            dataRead["Details"] = DbHelper.DataTableToObjectList(e.dtArry[1]);
            if (e.dtArry.Length > 2)
                dataRead["BillDetails"] =
                    DbHelper.DataTableToObjectList(e.dtArry[2]);
            e.BillData = dataRead;
        }


        protected override void BindLimit()
        {
            base.BindLimit();
            var auditLimits = new HashObject();
            // The audit and anti-audit flags go into their own Context object, alongside whatever
            // base.BindLimit set.
            auditLimits["Audit"] = OperatorLimit.GetLimit((int)LimitID.销售发票.立即审核);
            auditLimits["AntiAudit"] = OperatorLimit.GetLimit((int)LimitID.销售发票.弃审);
            this.Context["AuditLimits"] = auditLimits;
        }

        [WebMethod]
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            param["InvoiceBillType"] = BillType.SellInvoiceBill;
            var bllSaleInvoice = new SaleInvoiceBLL();
            return bllSaleInvoice.GetInvoiceBillData(param);
        }
        [WebMethod]
        public void AntiAudit(int billNo, string billDate,int invoiceMode)
        {
            var bllSaleInvoice = new SaleInvoiceBLL();
            bllSaleInvoice.AntiAudit(billNo,billDate,invoiceMode);
        }

        [WebMethod]
        public DataTable GetGridData(int billNo)
        {
            var bllSaleInvoice = new SaleInvoiceBLL();
            return bllSaleInvoice.GetGridData(billNo);
        }

        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            // User 1 always passes. Other users pass if any of the menu's limit keys has "10" from
            // character 5 onward; for example, "1131010" gives Substring(5) = "10" and passes.
            if (SessionManager.GetLoginUser().UserId == 1)
                return true;

            foreach (string limitKey in OperatorLimit.GetLimit(default(OperatorLimit.LimitKey),menuID).Keys.ToArray())
            {
                if (limitKey.Substring(5) == "10")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
