/*
 * Bill page for allot request bills. It plugs into BillPageParent with its bill type, menu id 2021
 * and the load procedure. NewBill defaults the bill date and bar code. CancelConfirmStatus sets a
 * request bill back to draft, after checking that it exists, is not stopped, and is not referenced
 * by any allot detail row in either the current or the _His table.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL.SysSet;
using D9.BLL.Bill.Stock;
using D9.Model;
using Galbenia.Task;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using D9.BLL;
using D9.Interface.Model;
namespace D9.Bill.Stock
{
    /// <summary>
    /// D9调拨调价申请单
    /// </summary>
    [NeedLogin()]
    public class AllotApplyBill : BillPageParent<AllotApplyBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            
        }

        public override BillType GetBillType()
        {
            return BillType.AllotReqBill;
        }

        protected override int GetMenuId()
        {
            return 2021;
        }

        protected override void LoadBill(LoadBillParams billParams)
        { 
            billParams.ProcedureName = "UP_PD_QueryAllotReqBillData";
        }

        public override D9.Interface.Model.IResultData NewBill()
        {
            // The base result's Data is assumed to be an IHashObject; the as-cast gives null for
            // any other type.
            IResultData result = base.NewBill();
            IDictionary<string, object> data = result.Data as IHashObject;
            data["DlvDate"] = DateTime.Now;//单据日期默认今天
            data["BarCode"] = string.Empty;
            return result;
        }

        [WebMethod]
        public IResultData CancelConfirmStatus(string BillNo)
        {
            IResultData result = new  ResultData();
            result.IsSuccess = false;
            //StopTag :1-中止 0-不中止（正常）
            string sql1 = "SELECT StopTag FROM PD_AllotReqBill WHERE BillNo = @BillNo";
            // The {0} placeholder is filled with an empty string or "_His", so one statement
            // checks both the current and the history allot detail tables.
            string sql2 = "SELECT 1 FROM dbo.PD_AllotDetail{0} ad INNER JOIN dbo.PD_AllotReqDetail ard ON ad.ReqDID = ard.DID WHERE ard.BillNo = @BillNo";
            string sql3 = "UPDATE PD_AllotReqBill SET IsDraft = 1 WHERE BillNo = @BillNo";
            try
            {
                using (Task Task1 = new Task(SessionManager.ConnectionString))
                {
                    Task1.AddParameter("@BillNo", BillNo);
                    IHashObject data1 = Task1.SelectFirstRow(sql1);
                    // No row in PD_AllotReqBill means there is nothing to cancel; failure is
                    // returned with IsSuccess still false.
                    if (data1 == null)
                    {
                        result.CustomData = "该申请单不存在或已归档";
                        return result;
                    }
                    if (Convert.ToInt32(data1["StopTag"]) == 1)
                    {
                        result.CustomData = "该申请单已中止，不允许取消生效";
                        return result;
                    }
                    Task1.AddParameter("@BillNo", BillNo);
                    // The current table is checked first; the history table is queried only if the
                    // current one has no match.
                    IHashObject data2 = Task1.SelectFirstRow(string.Format(sql2, string.Empty));
                    if (data2 == null)
                    {
                        Task1.AddParameter("@BillNo", BillNo);
                        data2 = Task1.SelectFirstRow(string.Format(sql2, "_His"));
                    }
                    // A single referencing row in either table blocks the cancel.
                    if (data2 != null)
                    {
                        result.CustomData = "该申请单已被引用，不允许取消生效";
                        return result;
                    }
                    Task1.AddParameter("@BillNo", BillNo);
                    // Setting IsDraft = 1 is the only data change, and it is made only after all
                    // checks pass.
                    Task1.ExecuteNonQuerySQL(sql3);
                    result.IsSuccess = true;
                    result.CustomData = "取消生效成功";
                }
            }
            catch (Exception ex)
            {
                // On any exception the message goes to CustomData and IsSuccess stays false.
                result.CustomData = "取消生效发生异常："+ex.Message;
            }
            return result;
        }
    }
}
