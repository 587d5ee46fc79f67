/*
 * Serves the member card lookup page. Initialize hands the page parameters to the client as
 * Context["obj"]. The Save web method searches member cards by a single keyword and returns every
 * matching row under the Data key. The search is scoped by the Btype rights of the logged-in
 * operator, taken from SessionManager.UserID.
 */
using Galbenia.Task;
using D9.BLL;
using D9.Common;
using D9.Model;
using D9.Model.Bill;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Bill;
using D9.BLL.Vip;
using D9.Model.Vip;
using D9.BLL.SysSet;
namespace D9.Bill.Vip
{
    [Galbenia.Web.Script.NeedLogin]
    public class VipCardInput : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // Ensures the client receives an object even when the page is opened without
            // parameters.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            this.Context["obj"] = pageParams;
        }

        [WebMethod]
        public IHashObject Save(string VipInfo)
        {
            // The keyword must equal the card number, member name, card holder or the card's phone
            // exactly. One keyword can therefore return several cards.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                HashObject obj = new HashObject();
                System.Data.DataTable dt = new System.Data.DataTable();
                // UF_BD_IsAllBtypeLimit picks the branch. A value of 1 keeps only cards whose
                // Btype is returned by UF_BD_BtypeLimit for the operator, 0 returns zero rows with
                // BD_Btype columns, and any other value searches all cards. A card counts as
                // expired when EndDate is more than a day before now, and this is checked ahead of
                // status codes 1 normal, 2 stopped, otherwise lost.
                string sql = " DECLARE @BtypeLimit INT=0\r\n                        SELECT @BtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@OperatorID)\r\n                        IF @BtypeLimit = 1\r\n                            SELECT ' '+Vt.TypeName+' 会员卡号：'+v.VipCardNO+' 会员名称：'+V.VipName+' 持卡人：'+CardHolder+' 积分余额：'+ CONVERT(VARCHAR,v.CentBalance) +' 储值余额：'+CONVERT(VARCHAR,CONVERT(FLOAT,v.MoneyBalance)) AS VipCardInfo,\r\n                                v.VipCardNO,Vt.TypeName,V.VipName,v.CardHolder,v.Tel,v.IDNO,CASE WHEN v.EndDate<DATEADD(day,-1,GETDATE())THEN '已过期' WHEN STATUS=1 THEN '正常' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,v.CentBalance,\r\n                                v.VipCardID,v.BTypeID,Btype.BTypeName,Btype.BTypeCode,Btype.LinkMan,Btype.Tel,Btype.MTel,Btype.Adress,Btype.Email,Btype.SaleRate,Btype.SaleDiscount,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,Btype.PaidCircle, vt.FinanceID, v.MoneyBalance, v.EndDate,vt.IsAllPay,Btype.Remark AS BTypeRemark\r\n                                FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID INNER JOIN BD_Btype Btype ON v.BTypeID = Btype.BTypeID\r\n                                INNER JOIN dbo.UF_BD_BtypeLimit(@OperatorID) rBtype ON rBtype.BTypeID = v.BTypeID\r\n                            WHERE VipCardNO = @VipInfo OR VipName = @VipInfo OR CardHolder = @VipInfo OR v.Tel = @VipInfo \r\n                        ELSE IF @BtypeLimit = 0\r\n                            SELECT * FROM BD_Btype WHERE 1 <> 1 \r\n                        ELSE \r\n                            SELECT ' '+Vt.TypeName+' 会员卡号：'+v.VipCardNO+' 会员名称：'+V.VipName+' 持卡人：'+ CardHolder +' 积分余额：'+ CONVERT(VARCHAR,v.CentBalance) +' 储值余额：'+CONVERT(VARCHAR,CONVERT(FLOAT,v.MoneyBalance)) AS VipCardInfo,\r\n                                v.VipCardNO,Vt.TypeName,V.VipName,v.CardHolder,v.Tel,v.IDNO,CASE WHEN v.EndDate<DATEADD(day,-1,GETDATE())THEN '已过期' WHEN STATUS=1 THEN '正常' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,v.CentBalance,\r\n                                v.VipCardID,v.BTypeID,Btype.BTypeName,Btype.BTypeCode,Btype.LinkMan,Btype.Tel,Btype.MTel,Btype.Adress,Btype.Email,Btype.SaleRate,Btype.SaleDiscount,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,Btype.PaidCircle, vt.FinanceID, v.MoneyBalance, v.EndDate,vt.IsAllPay,Btype.Remark AS BTypeRemark\r\n                                FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID INNER JOIN BD_Btype Btype ON v.BTypeID = Btype.BTypeID\r\n                            WHERE VipCardNO = @VipInfo OR VipName = @VipInfo OR CardHolder = @VipInfo OR v.Tel = @VipInfo ";

                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@VipInfo", VipInfo);

                // The result of ExecuteSQL goes back unshaped under Data, and the client reads its
                // columns by name.
                obj["Data"] = task.ExecuteSQL(sql);

                return obj;
            }
        }
    }
}
