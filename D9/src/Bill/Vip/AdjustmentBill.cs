/*
 * Handles a page that adjusts a VIP card's points balance and shows saved adjustments. Initialize
 * fills the page context in one of two ways: for a view request it loads a stored adjustment and
 * shows it read-only, and otherwise it passes the incoming parameters to an editable form. Save
 * applies a signed amount to the card balance. Only when that update hits exactly one card does
 * Save write an adjustment record and a score history row and then call VipCardService.UpdateType.
 * LoadBill returns the stored adjustment in the same amount-plus-direction shape that Save reads,
 * so one form serves both modes.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Bill;
using System;
using System.Web;

namespace D9.Bill.Vip
{
    /// <summary>
    /// 积分调整页面逻辑
    /// </summary>
    [NeedLogin]
    public class AdjustmentBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            if (this.pageParams == null)
            {
                this.pageParams = new HashObject();
            }
            // A direction of 0 means add points and 1 means deduct them. In view mode this default
            // is discarded when pageParams is replaced.
            pageParams["AdjustCentMatch"] = 0;
            Context[@"LabelStyle"] = D9Settings.LabelStyle;
            Context["Edit"] = true;

            if (pageParams.ContainsKey(@"IsView") ? Convert.ToBoolean(pageParams["IsView"]) : false)
            {
                // Requires BillNo. The loaded row replaces pageParams entirely, so any other
                // incoming keys are dropped.
                pageParams = LoadBill(pageParams["BillNo"].ToString());
                Context["obj"] = pageParams;
                Context["Edit"] = false;
            }
            else
            {
                Context["obj"] = pageParams;
            }
        }

        [WebMethod]
        public IResultData Save(IHashObject data)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                IResultData result = new ResultData();
                try
                {
                    long val = 0;
                    // For example, AdjustCent 50 with AdjustCentMatch 1 gives -50, and with 0 or
                    // any other value gives +50.
                    if (Convert.ToInt32(data["AdjustCentMatch"]) == 1)
                    {
                        val = -Convert.ToInt64(data["AdjustCent"]);
                    }
                    else
                    {
                        val = Convert.ToInt64(data["AdjustCent"]);
                    }

                    string sql = " UPDATE VS_VipCard SET CentBalance = CentBalance + @AdjustCent WHERE VipCardID = @VipCardID ";
                    task.AddParameter("@VipCardID", data["VipCardID"]);
                    task.AddParameter("@AdjustCent", val);
                    // An unmatched VipCardID updates zero rows, so no records are written and the
                    // failure message is returned.
                    if (task.ExecuteNonQuerySQL(sql) == 1)
                    {
                        // SCOPE_IDENTITY() takes the identity generated by the VS_CentAdjust
                        // insert, so the score row's BillNo points at the new adjustment, under
                        // fixed bill type 601.
                        string sql1 = " INSERT INTO VS_CentAdjust (VipCardID,AdjustCent,Remark,Creator,CreateTime) \r\n                                    VALUES (@VipCardID,@AdjustCent,@Remark,@Creator,@CreateTime)\r\n                                    INSERT INTO dbo.PD_VipCardBillScore (BillTypeID,BillNo,GoodsID,Type,Cent,BillDate,ScoreRemark) \r\n                                    VALUES (601,SCOPE_IDENTITY(),0,1,@AdjustCent,@CreateTime,@Remark) ";
                        task.AddParameter("@VipCardID", data["VipCardID"]);
                        task.AddParameter("@AdjustCent", val);
                        task.AddParameter("@Remark", data["AdjRemark"].ToString());
                        task.AddParameter("@Creator", SessionManager.UserID);
                        task.AddParameter("@CreateTime", DateTime.Now);
                        task.ExecuteIntSQL(sql1);

                        // Runs only after both records are written, passing the card ID and
                        // AdjustBill as the bill type.
                        new VipCardService().UpdateType(task, new BillVipCard() { VipCardID = Convert.ToInt32(data["VipCardID"]), BillType = BillType.AdjustBill });
                        result.IsSuccess = true;
                    }
                    else
                    {
                        result.IsSuccess = false;
                        result.CustomData = "积分调整保存失败";
                    }
                }
                catch
                {
                    result.IsSuccess = false;
                    result.CustomData = "积分调整保存失败";
                }
               
                return result;
            }
        }

        /// <summary>
        /// 读取历史单据内容
        /// </summary>
        /// <param name="billNo">单据id</param>
        /// <returns>单据基本信息</returns>
        public IHashObject LoadBill(string billNo)
        {
            
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                IHashObject result = new HashObject();
                // The expired check comes before Status, so an expired card shows as expired
                // whatever its status. AdjustCentMatch is 1 whenever the stored amount is not
                // positive, so -30 reads back as 30 with direction 1, and 0 also maps to 1.
                string sql = @"SELECT V.VipCardNO,Vt.TypeName AS VipCardTypeName,V.VipName,V.IDNO,V.Tel,V.CentBalance,V.CardHolder,
		                                CASE WHEN v.EndDate<DATEADD(day,-1,GETDATE())THEN '已过期' WHEN STATUS=1 THEN '正常' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,
		                                ABS(Ca.AdjustCent) AS AdjustCent,CASE WHEN Ca.AdjustCent > 0 THEN 0 ELSE 1 END AS AdjustCentMatch,Ca.Remark AS AdjRemark FROM VS_CentAdjust Ca
	                                INNER JOIN VS_VipCard V ON v.VipCardID = Ca.VipCardID
	                                INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID   WHERE BillNo = @BillNo";
                task.AddParameter("@BillNo", billNo);
                result = task.SelectFirstRow(sql);
                return result;
            }
        }
    }
}
