// Stands in for MyGJP.SDK.Interface.IAppSecurity of the shop platform SDK: what the application
// tells the SDK about its platform account and product.
using MyGJP.SDK.HttpSDK.Param;

namespace MyGJP.SDK.Interface
{
    public interface IAppSecurity
    {
        /// <summary>
        /// 当前账套的平台账号
        /// </summary>
        IEntitySecurity AppInfo();

        /// <summary>
        /// 产品信息
        /// </summary>
        GraspProInfo Product();

        /// <summary>
        /// 平台服务地址
        /// </summary>
        string BaseUri { get; set; }
    }
}
