/*
 * Startup entry point whose only job is to run the registration of API handler types.
 */
using System.Web;
using D9.Api.ApiHandle;

namespace D9.Api
{
    public class ApiConfig
    {
        public static void RegisterConfig()
        {
            ApiRegisterClassType.Register();
        }
    }
}
