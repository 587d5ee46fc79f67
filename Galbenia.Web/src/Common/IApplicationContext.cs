using System.Web;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// ApplicationContext 管理器：每个请求开始时由 ApplicationContext 调用，用来放入产品自己的上下文值。
    /// </summary>
    public interface IApplicationContext
    {
        void Initialize(HttpContext context);
    }
}
