/*
 * Handles saving and checking purchase invoices, and reversing their audit, through one
 * BuyInvoiceDAL that every method shares. The base BillPost calls the overridden hooks:
 * SetDbHelper hands the current Db to the DAL, and CheckBillIndex, BillIndexSave, BillDetailSave
 * and AutoCreateComment act on the inherited bill. The public methods for queries and un-auditing
 * open their own helper through CreateDbHelper and point the shared DAL at it first. Failures are
 * reported by throwing an Exception whose message comes from the DAL result's CustomData.
 */
#region

using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL;
using D9.DAL.Bill.Buy;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.Bill.Buy;
using StructureMap;
using System.Data;
using D9.Model.Bill.Sale;

#endregion

namespace D9.BLL.Bill.Buy
{
    /// <summary>
    /// 进货发票业务类
    /// </summary>
    [PluggableAttribute("PchInvoiceBill")]
    public class BuyInvoiceBLL : BillPost<BuyInvoiceModel, BuyInvoiceDetail>
    {
        /// <summary>
        /// Every method that opens its own helper reassigns dal.Db, so the DAL always acts on
        /// whichever helper last set it.
        /// </summary>
        private BuyInvoiceDAL dal=new BuyInvoiceDAL();

        protected override void SetDbHelper()
        {
            // The base setup runs first so that Db is ready before it is copied to the DAL.
            base.SetDbHelper();
            dal.Db = Db;
        }
        /// <summary>
        /// 保存表头
        /// </summary>
        protected override void BillIndexSave()
        {
            dal.SaveBillindex(bill);
        }

        /// <summary>
        /// 保存明细
        /// </summary>
        protected override void BillDetailSave()
        {
            dal.SaveDetails(bill);
        }

        /// <summary>
        /// 检查单据表头
        /// </summary>
        protected override bool CheckBillIndex()
        {
            CheckEtype(bill.ElyID);
            CheckDtype(bill.DeptID);
            CheckBtype(bill.BTypeID, 1);
            
            //检查引入单据
            IResultData reslut= dal.CheckSourceBill(bill.BillNo, bill.InvoiceMode);
            if(!reslut.IsSuccess)
            {
                throw new Exception(reslut.CustomData.ToString());
            }
            // Only a bill that is not a draft (IsDraft 0) gets the period, archive and detail
            // checks.
            if (bill.IsDraft == 0)
            {
                //检查等是否已月结
                if(dal.CheckIsMonthBalance(bill.BillDate.ToShortDateString()))
                {
                    throw new Exception("业务日期不能小于本期开始日期！");
                }
                //检查是否归档
                if(dal.CheckIsHistory(bill.BillNo))
                {
                    throw new Exception("已归档的发票不能进行审核！");
                }

                CheckBillDetail();
            }
            // The result is always true, because every failure here is signalled by an exception.
            return true;
        }

        /// <summary>
        /// 检查是否月结
        /// </summary>
        /// <param name="billDate"></param>
        /// <returns></returns>
        private bool CheckIsMonthBalance(string billDate)
        {
            bool retValue = false;
            // The lambda writes retValue, which is captured, so the method returns whatever the
            // DAL reported inside the helper callback.
            CreateDbHelper(db => 
            {
                dal.Db = db;
                retValue = dal.CheckIsMonthBalance(billDate);
            });
            return retValue;
        }

        /// <summary>
        /// 检查是否归档
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        private bool CheckIsHistory(long billNo)
        {
            bool retValue = false;
            CreateDbHelper(db=> 
            {
                dal.Db = db;
                retValue = dal.CheckIsHistory(billNo);
            });
            return retValue;
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        private void CheckBillDetail()
        {
            // The result starts as a success, so InvoiceMode 3 or any other value outside 1 and 2
            // skips the detail checks.
            IResultData result = new ResultData();
            result.IsSuccess = true;

            // Mode 1 checks the goods lines with CheckDetails, and mode 2 checks the referenced
            // bills with CheckBillDetails.
            if (bill.InvoiceMode==1)
            {
                result = dal.CheckDetails(bill);
            }
            else if(bill.InvoiceMode==2)
            {
                result = dal.CheckBillDetails(bill);
            }

            if(!result.IsSuccess)
            {
                throw new Exception(result.CustomData.ToString());
            }
        }


        /// <summary>
        /// 自动创建备注(过账)
        /// </summary>
        /// <returns></returns>
        protected override string AutoCreateComment()
        {
            // The type stays empty for modes other than 1–3. For example, BTypeName "A", mode 2,
            // InvoiceTotal 100 and ElyName "B" give "【A】按单据开票100元：B".
            string type = string.Empty;
            switch (bill.InvoiceMode)
            {
                case 1:
                    type = "按商品开票";
                    break;
                case 2:
                    type = "按单据开票";
                    break;
                case 3:
                    type = "手工开票";
                    break;
            }
            return string.Format("【{0}】{1}{2}元：{3}", bill.BTypeName, type,bill.InvoiceTotal, bill.ElyName);
        }

        /// <summary>
        /// 按进货/售货单开票引入单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetInvoiceBillData(IHashObject param)
        {
            DataTable dt = new DataTable();
            // An empty BtypeID is sent as 0. The entry must be present and non-null for ToString
            // to work.
            if (param["BtypeID"].ToString() == "")
                param["BtypeID"] = 0;

            CreateDbHelper(db => 
            {
                dal.Db = db;
                dt=dal.GetInvoiceBillData(param);
            });
            return dt;
        }

        /// <summary>
        /// 发票反审核
        /// </summary>
        /// <param name="billNo"></param>
        /// <param name="billDate"></param>
        /// <param name="invoiceMode"></param>
        public void AntiAudit(int billNo,string billDate, int invoiceMode)
        {
            //检查单据是否已归档
            if(CheckIsHistory(billNo))
            {
                throw new Exception("已归档的发票不能反审核！");
            }

            //检查单据是否已月结
            if (CheckIsMonthBalance(billDate))
            {
                throw new Exception("已月结存的发票不能反审核！");
            }

            //检查引入单据
            CheckSourceBill(billNo, invoiceMode);
            
            IHashObject param = new HashObject();
            param["BillNo"] = billNo;
            // Mode 0 is what this reversal passes to AuditInvoice.
            param["Mode"] = 0;

            // The checks above and this update each run in their own CreateDbHelper callback.
            CreateDbHelper(db => 
            {
                dal.Db = db;
                dal.AuditInvoice(param);
            });
        }

        /// <summary>
        /// 取指定发票的明细数据
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public DataTable GetGridData(int billNo)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db => 
            {
                dal.Db = db;
                dt=dal.GetGridData(billNo);
            });
            return dt;
        }

        /// <summary>
        /// 检查引入的单据
        /// </summary>
        /// <returns></returns>
        public void CheckSourceBill(long billNo, int invoiceMode)
        {
            IResultData result = new ResultData();
            CreateDbHelper(db => 
            {
                dal.Db = db;
                result=dal.CheckSourceBill(billNo,invoiceMode);
            });
            // The exception is thrown after the callback returns, outside the helper scope.
            if(!result.IsSuccess)
            {
                throw new Exception(result.CustomData.ToString());
            }
        }
    
    }
}
