// Stands in for MyGJP.SDK.InterfaceEntity.CompanyRegEntity of the shop platform SDK: the registration of a platform account.
namespace MyGJP.SDK.InterfaceEntity
{
    public class CompanyRegEntity
    {
        public string CompanyName { get; set; }

        public string Password { get; set; }

        public string ProductName { get; set; }

        public string Customfield_Title { get; set; }
    }
}
