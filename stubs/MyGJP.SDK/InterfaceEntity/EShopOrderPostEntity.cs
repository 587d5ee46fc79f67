// Stands in for MyGJP.SDK.InterfaceEntity.EShopOrderPostEntity of the shop platform SDK: the vouchers made from shop orders (comma-separated order numbers).
namespace MyGJP.SDK.InterfaceEntity
{
    public class EShopOrderPostEntity
    {
        public string sendVchCodes { get; set; }

        public string backVchCodes { get; set; }
    }
}
