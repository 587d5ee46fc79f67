/*
 * Controller base for file downloads. It exposes the response and, after base initialization,
 * marks output as publicly cacheable, whereas BinaryContent disables caching.
 */
using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// <para>文件内容控制器，输出允许公共缓存。</para>
    /// </summary>
    public class FileContent : Controller
    {

        public HttpResponse Response
        {
            get
            {
                return HttpContext.Response;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            Response.Cache.SetCacheability(HttpCacheability.Public);
        }
    }
}
