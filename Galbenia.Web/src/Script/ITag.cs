/*
 * Tag contract linking each tag to its parent, root, IScript body and ScriptContext, with DoTag
 * and InvokeBody both writing through an HtmlTextWriter.
 */
namespace Galbenia.Web.Script {
    public interface ITag {

        ITag Parent {
            get;
            set;
        }

        ITag Root {
            get;
            set;
        }

        IScript Body {
            get;
            set;
        }

        ScriptContext Context {
            get;
            set;
        }

        void DoTag(HtmlTextWriter writer);

        void InvokeBody(HtmlTextWriter writer);
    }
}
