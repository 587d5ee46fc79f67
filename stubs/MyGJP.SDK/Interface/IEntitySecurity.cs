// Stands in for MyGJP.SDK.Interface.IEntitySecurity of the shop platform SDK: a platform account.
namespace MyGJP.SDK.Interface
{
    public interface IEntitySecurity
    {
        string BaseUri { get; set; }

        string UserName { get; set; }

        string PassWord { get; set; }

        string AppKey { get; set; }

        string AppSecret { get; set; }
    }
}
