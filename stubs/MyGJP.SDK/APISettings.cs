// Stands in for MyGJP.SDK.APISettings of the shop platform SDK: the settings the application
// gives the SDK at start.
using MyGJP.SDK.HttpSDK.Param;
using MyGJP.SDK.Interface;

namespace MyGJP.SDK
{
    public static class APISettings
    {
        /// <summary>
        /// 应用的账号与产品信息来源
        /// </summary>
        public static IAppSecurity AppSecurity { get; set; }

        public static SDKVersion SDKVer { get; set; }

        /// <summary>
        /// 产品信息，取自 AppSecurity；未设置 AppSecurity 时为 null
        /// </summary>
        public static GraspProInfo ProductInfo
        {
            get { return AppSecurity == null ? null : AppSecurity.Product(); }
        }
    }
}
