/*
 * Renders a table element whose only allowed children are `Tr`, and it always collapses cell
 * borders.
 */
namespace Galbenia.Web.Script.Content {
    [ChildType(typeof(Tr), TypeName = "Tr")]
    public class Table : SimpleHtmlTag {
        protected override void DoBeginRender(HtmlTextWriter writer) {
            writer.WriteBeginTable();
            writer.WriteTableAttribute();
            // Set here, before `DoEndRender` writes the style attribute, so the collapse rule is
            // included in it.
            this.Style["border-collapse"] = "collapse";
        }
    }
}
