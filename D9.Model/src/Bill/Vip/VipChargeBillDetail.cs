/*
 * Derives from BillDetail rather than GoodsBillDetail or MoneyBillDetail, and adds a VipCardID and
 * card number with three amounts.
 */
namespace D9.Model.Bill.Vip
{
    public class VipChargeBillDetail : BillDetail
    {
        public int VipCardID;

        public string VipCardNO = string.Empty;

        public decimal TotalBanlance;

        public decimal Total;

        public decimal Privilege;

        public string Remark = string.Empty;
    }
}
