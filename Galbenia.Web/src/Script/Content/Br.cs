/*
 * Renders a line break through the writer's `WriteBr`.
 */
namespace Galbenia.Web.Script.Content {
    public class Br : ContentTag {
        protected override void DoRender(HtmlTextWriter writer) {
            writer.WriteBr();
        }
    }
}
