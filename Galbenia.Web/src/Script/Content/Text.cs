/*
 * Writes its text through `RenderText`, which lives on `CustomText`.
 */
namespace Galbenia.Web.Script.Content {
    public class Text : CustomText {
        protected override void DoRender(HtmlTextWriter writer) {
            this.RenderText(writer, this.text);
        }
    }
}
