// Stands in for MyGJP.SDK.InterfaceEntity.PasswordReSetEntity of the shop platform SDK: the password reset of a platform account.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PasswordReSetEntity
    {
        public string CompanyName { get; set; }

        public string Password { get; set; }
    }
}
