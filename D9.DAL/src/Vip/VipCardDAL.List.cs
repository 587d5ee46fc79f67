/*
 * Reads every membership card row from VS_VipCard through the Db helper of the partial VipCardDAL
 * class, sorted by card number.
 */
using Galbenia.Web.Script;

namespace D9.DAL.Vip
{
    public partial class VipCardDAL
    {
        /// <summary>
        /// 会员卡列表 (VS_VipCard), by card number.
        /// </summary>
        public IHashObjectList GetVipCardList()
        {
            // There is no filter or paging, so the whole table comes back as one list.
            return this.Db.Select(@"SELECT VipCardID, VipCardTypeID, VipCardNO, VipName, CardHolder, IDNO, Sex, Birthday, Address, Tel, Email,
                CreateDate, EndDate, BTypeID, [Status], BeginMoney, BeginCent, TotalMoney, TotalCent, CentBalance, Remark,
                BeginStoreMoney, TotalStoreMoney, TotalExpenseMoney, MoneyBalance
                FROM VS_VipCard ORDER BY VipCardNO");
        }
    }
}
