/*
 * Backs the member recharge bill page. Initialize exposes a configured SubMchID to the page, and
 * NewBill starts the bill with an empty VipCard. LoadBill registers a handler that the base class
 * calls with the tables of UP_PD_QueryVipChargeBill, rebuilding the header, the recharge lines and
 * optional multi-account rows. When a bill is opened for copying, the handler re-reads each card's
 * current balance instead of keeping the stored figures. GetVipCard is a separate web method that
 * searches cards by keyword under the operator's Btype rights.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.SysSet;
using D9.BLL.Vip;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Vip;
using D9.Model.SysSet;
using StructureMap;

namespace D9.Bill.Vip
{
    [NeedLogin]
    [Pluggable("VipChargeBill")]
    public class VipChargeBill : BillPageParent<VipChargeBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Read from WXConfigData on each page initialization and passed to the client through
            // Context.
            this.Context["SubMchID"] = WXConfigData.GeteValue<string>(
                                        WXConfigKey.SubMchID);
        }

        public override BillType GetBillType()
        {
            return BillType.VipChargeBill;
        }

        public override IResultData NewBill()
        {
            IResultData result = base.NewBill();

            (result.Data as IHashObject)["VipCard"] = string.Empty;

            return result;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            //加载单据
            billParams.ProcedureName = "UP_PD_QueryVipChargeBill";

            billParams.OwnerLoadBilled += data =>
            {
                //获取主表
                if (data.dtArry == null)
                {
                    // A null table array gives an empty bill.
                    data.BillData = new HashObject();
                    return;
                }

                // Table 0 is the header. A header with no row becomes an empty object so that the
                // keys below can still be set.
                var currentBill = DbHelper.DataTableFirstRowToObject(data.dtArry[0]) ?? new HashObject();

                currentBill["BillType"] = (int)GetBillType();
                //获取明细表
                var bill_d_HashObjectList = DbHelper.DataTableToObjectList(data.dtArry[1]);
                
                #region 复制单据时，重置余额

                // Only a Type of "Copy" triggers the balance refresh. Any other page shows the
                // balances stored on the bill.
                if (pageParams != null
                    && pageParams.ContainsKey("Type")
                    && pageParams["Type"].ToString() == "Copy")
                {
                    using (var taks = new DbHelper(SessionManager.ConnectionString))
                    {
                        string sql = @" SELECT v.MoneyBalance FROM VS_VipCard v WHERE v.VipCardID = @VipCardID ";
                        // Runs one query per detail line over a single connection. Example: a
                        // current balance of 200 and a line Total of 50 give TotalBanlance 200 and
                        // AfterBanlance 250. A card with no row counts as balance 0, so
                        // AfterBanlance equals Total.
                        foreach (var row in bill_d_HashObjectList)
                        {
                            taks.AddParameter("@VipCardID", row["VipCardID"]);
                            var dr = taks.SelectFirstRow(sql);
                            decimal moneyBalance = dr != null && dr["MoneyBalance"] != null ? Convert.ToDecimal(dr["MoneyBalance"]) : 0;
                            row["TotalBanlance"] = moneyBalance;                                                //当前余额
                            row["AfterBanlance"] = moneyBalance + Convert.ToDecimal(row["Total"]);                                //充值后余额
                            // A line whose EndDate falls before today is marked Status 4, the same
                            // rule the non-copy branch applies.
                            if (Convert.ToDateTime(row["EndDate"]).Date < DateTime.Now.Date)
                            {
                                row["Status"] = 4;}
                            // MatchVipCardNO is seeded from VipCardNO in both branches.
                            row["MatchVipCardNO"] = row["VipCardNO"];
                        }
                    }
                }
                else
                {
                    foreach (var row in bill_d_HashObjectList)
                    {
                        if (Convert.ToDateTime(row["EndDate"]).Date < DateTime.Now.Date)
                        {
                            row["Status"] = 4;
                        }
                        row["MatchVipCardNO"] = row["VipCardNO"];
                    }
                }

                #endregion

                //添加明细表到主表
                currentBill["Details"] = bill_d_HashObjectList;

                // The third table is optional. Without it, the bill has no MulAccount key.
                if (data.dtArry.Length > 2)
                {
                    currentBill["MulAccount"] = DbHelper.DataTableToObjectList(data.dtArry[2]);
                }

                data.BillData = currentBill;
            };
        }
        protected override int GetMenuId()
        {
            return 5009;
        }

        /// <summary>
        /// 返回会员卡信息
        /// </summary>
        [WebMethod]
        public IResultData GetVipCard(string keyWord)
        {
            // The result object comes from the StructureMap container rather than from a
            // constructor.
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Follows the same branch rule as the other card lookups. A limit value of 1
                // restricts cards to the operator's permitted Btypes, 0 returns zero rows with
                // BD_Btype columns, and any other value searches all cards by card number, member
                // name, card holder or phone. The restricted and open branches return the same
                // columns in a different order.
                string sql = @" DECLARE @BtypeLimit INT=0
                        SELECT @BtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@OperatorID)
                        IF @BtypeLimit = 1
                            SELECT Vt.TypeName+' 会员卡号：'+v.VipCardNO+' 会员名称：'+V.VipName+' 持卡人：'+CardHolder+' 积分余额：'+ CONVERT(VARCHAR,v.CentBalance) +' 储值余额：'+CONVERT(VARCHAR,CONVERT(FLOAT,v.MoneyBalance)) AS VipCardInfo,
                                v.VipCardNO,Vt.TypeName,V.VipName,v.CardHolder,v.Tel,v.IDNO,CASE WHEN v.EndDate<DATEADD(day,-1,GETDATE())THEN '已过期' WHEN STATUS=1 THEN '正常' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,v.CentBalance,
                                v.VipCardID,v.BTypeID,Btype.BTypeName,Btype.BTypeCode,Btype.LinkMan,Btype.Tel,Btype.MTel,Btype.Adress,Btype.Email,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,Btype.PaidCircle,Btype.SaleRate,Btype.SaleDiscount, vt.FinanceID, v.MoneyBalance, v.EndDate
                                FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID INNER JOIN BD_Btype Btype ON v.BTypeID = Btype.BTypeID
                                INNER JOIN dbo.UF_BD_BtypeLimit(@OperatorID) rBtype ON rBtype.BTypeID = v.BTypeID
                            WHERE VipCardNO = @VipInfo OR VipName = @VipInfo OR CardHolder = @VipInfo OR v.Tel = @VipInfo 
                        ELSE IF @BtypeLimit = 0
                            SELECT * FROM BD_Btype WHERE 1 <> 1 
                        ELSE 
                            SELECT Vt.TypeName+' 会员卡号：'+v.VipCardNO+' 会员名称：'+V.VipName+' 持卡人：'+CardHolder+' 积分余额：'+ CONVERT(VARCHAR,v.CentBalance) +' 储值余额：'+CONVERT(VARCHAR,CONVERT(FLOAT,v.MoneyBalance)) AS VipCardInfo,
                                v.VipCardNO,Vt.TypeName,V.VipName,v.CardHolder,v.Tel,v.IDNO,CASE WHEN v.EndDate<DATEADD(day,-1,GETDATE())THEN '已过期' WHEN STATUS=1 THEN '正常' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,v.CentBalance,
                                v.VipCardID,v.BTypeID,Btype.BTypeName,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,Btype.PaidCircle,Btype.BTypeCode,Btype.LinkMan,Btype.Tel,Btype.MTel,Btype.Adress,Btype.Email,Btype.SaleRate,Btype.SaleDiscount, vt.FinanceID, v.MoneyBalance, v.EndDate
                                FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID INNER JOIN BD_Btype Btype ON v.BTypeID = Btype.BTypeID
                            WHERE VipCardNO = @VipInfo OR VipName = @VipInfo OR CardHolder = @VipInfo OR v.Tel = @VipInfo ";

                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@VipInfo", keyWord);

                // The rows are returned unshaped in result.Data.
                result.Data = task.ExecuteSQL(sql);
            }

            return result;
        }
    }
}
