/*
 * A per-request hook that a ResourceItem may carry, given the context and resource path.
 */
namespace Galbenia.Web.Handlers
{
	using System.Web;

	/// <summary>
	/// 每次请求某个资源时运行的处理（在输出内容之前，即使内容未修改也运行）。
	/// </summary>
	internal interface IResourceProcessor
	{
		void Process(HttpContext context, string path);
	}
}
