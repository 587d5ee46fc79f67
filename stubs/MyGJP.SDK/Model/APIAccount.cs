// Stands in for MyGJP.SDK.Model.APIAccount of the shop platform SDK: a platform account.
using MyGJP.SDK.Interface;

namespace MyGJP.SDK.Model
{
    public class APIAccount : IEntitySecurity
    {
        public string BaseUri { get; set; }

        public string UserName { get; set; }

        public string PassWord { get; set; }

        public string AppKey { get; set; }

        public string AppSecret { get; set; }
    }
}
