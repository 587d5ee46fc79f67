/*
 * Renders an OK button followed by a Cancel button inside a horizontal panel built at render time.
 */
namespace Galbenia.Web.Script.UI
{
	public class OkCancelButton : WebControl
	{
        public override void RenderTag(HtmlTextWriter writer)
		{
			HPanel hp = CreateControl<HPanel>();

			OkButton ok = CreateControl<OkButton>();
			hp.AddItem(null, ok);

			CancelButton cancel = CreateControl<CancelButton>();
			hp.AddItem(null, cancel);

			hp.RenderTag(writer);
		}
    }
}
