/*
 * On start log4net is configured and routes are registered directly on RouteTable.Routes.
 * MapHttpRoute adds the Web API route there, so api/PhoneApi/{phoneClass}/{className} reaches
 * PhoneApiController.Post with both segments as parameters.
 */
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace SoltaVel
{
    /// <summary>
    /// 手机接口站点：注册 Web API（手机接口）和 MVC（上传）的路由
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // log4net is configured before any request is handled, so loggers such as logError use
            // the settings from the config file.
            log4net.Config.XmlConfigurator.Configure();
            RegisterRoutes(RouteTable.Routes);
        }

        /// <summary>
        /// The Default route gives no controller or action defaults, so both segments are required
        /// and the bare site root matches no route.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // 手机接口：api/PhoneApi/D9PhoneReportClass/GetStockReport
            routes.MapHttpRoute(
                "PhoneApi",
                "api/{controller}/{phoneClass}/{className}");

            // 上传：Upload/UploadPic?type=alipay&fileName=a.png
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { id = UrlParameter.Optional });
        }
    }
}
