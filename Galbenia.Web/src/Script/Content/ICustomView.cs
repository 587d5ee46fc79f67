/*
 * Two contracts: one writes a view body to an HtmlTextWriter, the other is a parameterless
 * BeforeUpdate hook.
 */
namespace Galbenia.Web.Script.Content {
    public interface ICustomView {
        void RenderBody(HtmlTextWriter writer);
    }

    public interface ICustomViewBeforeUpdate {
        void BeforeUpdate();
    }
}
