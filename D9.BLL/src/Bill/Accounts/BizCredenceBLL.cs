/*
 * Supplies the business-voucher specifics for the shared bill posting flow in BillPost. Its hooks
 * bind the DAL to the base Db and save the bill header and details, and CheckDetails adds a
 * finance-item check per row after the base checks. Posting and AgainPosting optionally write an
 * operation log and run the pre-posting data check. On success they post the bill through a new
 * BizCredenceDAL built on the same Db and bill. The two methods differ only in the cutoff date
 * given to the check.
 */
using Galbenia.Task;
using D9.DAL.Bill.Accounts;
using D9.DAL.OperationLog;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using D9.BLL.SysSet;
using D9.DAL.Master;
using D9.DAL.SysSet;
using StructureMap;
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using D9.DAL.Bill;
using System.Reflection.Emit;

namespace D9.BLL.Bill.Accounts
{
    [Pluggable("BizCredence")]
    public class BizCredenceBLL : BillPost<BizCredenceModel, BizCredenceDetail>
    {
        #region 变量
        private BizCredenceDAL DAL = new BizCredenceDAL();
        #endregion


        /// <summary>
        /// The base flow calls this so that the field DAL works on the base class's Db.
        /// </summary>
        protected override void SetDbHelper()
        {
            this.DAL.Db = Db;
        }

        protected override void BillIndexSave()
        {
            this.DAL.SaveBillindex(bill);
        }

        protected override void BillDetailSave()
        {
            this.DAL.SaveDetails(bill);
        }

        protected override bool CheckBillIndex()
        {
            if (base.CheckBillIndex()==false)
            {
                return false;
            }

            return true;
        }

        protected override bool CheckDetails()
        {
            if (base.CheckDetails() == false)
            {
                return false;
            }
            foreach (BizCredenceDetail item in bill.Details)
            {
                // Each detail row's FinanceID is checked, with the label passed for messages and
                // the row's FinanceName.
                CheckBillFinance(item.FinanceID, "项目", item.FinanceName);
            }
            return true;
        }
        #region 审核反审核
        public override bool Posting()
        {
            // Logging is on only when the other-config table has an IsWriteBillLog row whose
            // CfgValue parses to 1. int.Parse throws if that value is not an integer, and no row
            // means no log.
            DataRow[] CfgRows = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsWriteBillLog'");
            if ((CfgRows.Length > 0 ? int.Parse(CfgRows[0]["CfgValue"].ToString()) == 1 : false) == true)
            {
                SaveOperationLogs(1);
            }

            #region 新增List变量
            int ErrorStep = 0;
            DataTable ErrRowIndex = new DataTable();
            DateTime LastMonthExcuteDate = DateTime.Now;
            string ErrDetails = "";
            #endregion
            #region 过账前检查数据
            // Any nonzero code stops posting: DealError reports it with the failing step, rows and
            // details, and nothing is posted.
            int val = this.PostingBeginCheckBillData(ref ErrorStep, ref ErrRowIndex, LastMonthExcuteDate, ref ErrDetails);
            if (val != 0)
            {
                this.DealError(val, ErrorStep, 0, ErrRowIndex, ErrDetails);
                return false;
            }
            #endregion
            #region 业务过账
            // This is a separate DAL built with Db and the bill, distinct from the field of the
            // same name. The three steps below run in this order.
            BizCredenceDAL DAL =new BizCredenceDAL(this.Db ,bill);
            DAL.PostingInsertList(bill.BillNo);

            DAL.DealFundsTotal();
            DAL.DealArapBrbpTotal();
            #endregion
          
            return true;
        }

        public override bool AgainPosting()
        {
            DataRow[] CfgRows = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsWriteBillLog'");
            if ((CfgRows.Length > 0 ? int.Parse(CfgRows[0]["CfgValue"].ToString()) == 1 : false) == true)
            {
                SaveOperationLogs(1);
            }
            #region 新增List变量
            int ErrorStep = 0;//检查数据报错的步骤
            DataTable ErrRowIndex = new DataTable();//检查数据报错的行号
            // A blank againPostTime uses the current time; any other text must parse as a date, or
            // DateTime.Parse throws.
            DateTime LastMonthExcuteDate = string.IsNullOrEmpty(againPostTime) ? DateTime.Now : DateTime.Parse(againPostTime);//上个月结日期
            string ErrDetails = "";
            #endregion
            #region 过账前检查数据
            int val = this.PostingBeginCheckBillData(ref ErrorStep, ref ErrRowIndex, LastMonthExcuteDate, ref ErrDetails);
            if (val != 0)
            {
                this.DealError(val, ErrorStep, 0, ErrRowIndex, ErrDetails);
                return false;
            }
            #endregion
            #region 业务过账
            BizCredenceDAL DAL = new BizCredenceDAL(this.Db, bill);
            DAL.PostingInsertList(bill.BillNo);

            DAL.DealFundsTotal();
            DAL.DealArapBrbpTotal();
            #endregion

            return true;
        }

        #endregion

        #region   通用函数

        protected override void SaveOperationLogs(int operationtype = 0)
        {
            #region 子类写重点方法

            // The base log runs with its default type. Only the entry written below carries
            // operationtype, which both posting paths pass as 1.
            base.SaveOperationLogs();

            OperationLogDAL OlDAL = new OperationLogDAL(Db, SessionManager.UserName);
            OlDAL.WriteOperationLog<BizCredenceModel, BizCredenceDetail>(this.bill, operationtype);
            OlDAL.InsertOperationLog();
            #endregion
        }
        #endregion
    }
}
