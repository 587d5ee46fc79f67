/*
 * Script contract: Compile returns an IScript, and Run writes output for a ScriptContext.
 */
namespace Galbenia.Web.Script {
	public interface IScript {
        IScript Compile();
        void Run(ScriptContext context, HtmlTextWriter writer);
	}
}
