/*
 * Drives a report-style page for a payment or receipt bill. InitializeContext builds the header
 * object from page parameters and loads the bill's rows through RetSettleBLL. DataSource pages
 * through UP_PD_NoPaidBillSelect using filters taken from each grid request. RetSettleBill passes
 * the submitted parameters to RetSettleBLL and returns its result.
 */
using System.Data;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Accounts;
using D9.Common;
using StructureMap;
using D9.Model.Bill;
using D9.Interface.Model;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;

namespace D9.Bill.Accounts
{
    [NeedLogin]
    public class RetSettle : ReportParent
    {
        public override void InitializeContext()
        {
            Context["MaxRowCount"] = 500;
            this.Context[@"TotalDit"] = D9DitSettingsSession.GetDitSessionValue().TotalDit;
            Context["DefaultHeight"] = 500;
            Context["DefaultWidth"] = 800;
            IHashObject obj = new HashObject();
            // BillType defaults to 401. A value of 401 gives PRType "Pay" and the 付款单 label, and
            // any other value gives "Rec" and 收款单. The title is the label, two spaces and
            // PayRecBillCode, so an empty code leaves only the label and the spaces.
            int billType = pageParams.GetValue<int>("BillType", 401);
            Context["PRType"] = billType == 401 ? "Pay" : "Rec";
            string title = billType == 401 ? "付款单" : "收款单";
            int billNo=pageParams.GetValue<int>("BillNo", 0);
            title = title + "  " + pageParams.GetValue<string>("PayRecBillCode", "");
            obj["Title"] = title;
            obj["PayRecTotal"] = pageParams.GetValue<decimal>("PayRecTotal", 0);
            obj["RetGridData"] = GetPayRecData(billNo,billType);
            obj["BillNo"] = billNo;          
            Context["obj"] = obj;
        }

        /// <summary>
        /// 获取回款单内容
        /// </summary>
        private DataTable GetPayRecData(int billNo, int billType)
        {
                return new RetSettleBLL().GetPayRecData(billNo, billType);
        }

        [WebMethod]
        public bool RetSettleBill(IHashObject param)
        {            
         return  new  RetSettleBLL().RetSettleBill(param);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // Each grid request is mapped onto procedure parameters with defaults: page 1, page
            // size 15, PayRecType 401, zero for numeric ids and empty strings for text filters.
            // The date range comes from the request keys BillStartDate and BillEndDate, not from
            // keys named like the parameters.
            return new GridSpPagerSource(pageParams, delegate(IHashObject re, DbHelper task)
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BtypeID", re.GetValue<int>("BtypeID", 0));
                task.AddParameter("@BillTypeID", re.GetValue<string>("BillTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));//往来部门
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));//录入人
                task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));//单据编号
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));//摘要
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));//备注
                task.AddParameter("@BeginDate", re.GetValue<string>("BillStartDate", ""));//单据日期开始
                task.AddParameter("@EndDate", re.GetValue<string>("BillEndDate", ""));//单据日期结束
                task.AddParameter("@PayRecType", re.GetValue<int>("PayRecType", 401));//单据类型
                task.AddParameter("@PayRecBillNo", re.GetValue<int>("PayRecBillNo", 0));

                result.IsSuccess = true;
                //执行核心业务
                result.Data = task.ExecuteProcedure("UP_PD_NoPaidBillSelect");
                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            // No saved plan exists for this page, so an empty hash is returned.
            return new HashObject();
        }

        protected override int GetMenuId()
        {
            return 9999;
        }
    }
}
