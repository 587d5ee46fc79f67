/*
 * Renders a table row element; only `Td` children are allowed.
 */
namespace Galbenia.Web.Script.Content {
    [ChildType(typeof(Td), TypeName = "Td")]
    public class Tr : SimpleHtmlTag {
        protected override void DoBeginRender(HtmlTextWriter writer) {
            Table table = this.GetParent<Table>();
            writer.WriteBeginTr();
        }
    }
}
