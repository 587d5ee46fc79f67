/*
 * Internal interceptor contract taking an HtmlTextWriter and the ITag to process.
 */
namespace Galbenia.Web.Script.Internal {
	internal interface IScriptInterceptor {
        void DoTag(HtmlTextWriter writer, ITag tag);
	}
}
