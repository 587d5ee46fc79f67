/*
 * Wraps one Parser and the script last compiled with it. Each compile method parses a resource,
 * file or text, compiles it and stores the result. Run executes the stored script against the
 * parser's Context. A compile, RunText or RunResource call must therefore come before Run, and
 * each new compile replaces the script that Run uses.
 */
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml.Serialization;
using System.Web.Security;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Validation;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
    public class ScriptEngine
    {
        Parser parser = new Parser();

        private IScript script;

        public IScript CompileResource(string resourcePath)
        {
            script = parser.ParseResource(resourcePath);
            script = script.Compile();
            return script;
        }

        public IScript Compile(string filename)
        {
            script = parser.Parse(filename);
            script = script.Compile();
            return script;
        }

        public IScript CompileText(string str)
        {
            // Like the other compile methods, this field keeps the compiled script; the callers
            // may also store the result themselves.
            script = parser.ParseText(str);
            script = script.Compile();
            return script;
        }

        public string RunText(string str)
        {
            script = CompileText(str);
            StringBuilder sb = new StringBuilder();
            Run(sb);
            return sb.ToString();
        }

        public void Run(StringBuilder output)
        {
            script.Run(Context, new HtmlTextWriter(output, true));
        }

        public string Run()
        {
            StringBuilder sb = new StringBuilder();
            Run(sb);
            return sb.ToString();
        }

        public void RunResource(string resourcePath, StringBuilder output)
        {
            CompileResource(resourcePath);
            Run(output);
        }

        public string RunResource(string resourcePath)
        {
            CompileResource(resourcePath);
            return Run();
        }

        /// <summary>
        /// The parser's own context is the one passed to the script, so values set on it before
        /// running are visible to the script.
        /// </summary>
        public ScriptContext Context
        {
            get { return parser.Context; }
        }
    }
}
