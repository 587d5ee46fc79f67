// Stands in for MyGJP.SDK.InterfaceEntity.ProductRegEntity of the shop platform SDK: the binding of the product to a platform account.
namespace MyGJP.SDK.InterfaceEntity
{
    public class ProductRegEntity
    {
        public string CompanyName { get; set; }

        public string Password { get; set; }

        public string ProductName { get; set; }

        public string Customfield_Title { get; set; }
    }
}
