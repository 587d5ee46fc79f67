/*
 * Contract that turns a message into an HTML string within a ScriptContext.
 */
namespace Galbenia.Web.Script {
    public interface IExceptionFriendly {
        string GetHtml(ScriptContext context, string message);
    }
}
