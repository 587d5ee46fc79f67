/*
 * Container tag whose rendering only invokes its nested tags.
 */
namespace Galbenia.Web.Script.Content
{
	public class Group : ContentTag
	{
		protected override void DoRender(HtmlTextWriter writer)
		{
			InvokeBody(writer);
		}
	}
}
