/*
 * A LabelTag that always uses the "Title" CSS class, so WordWrap does not change its class.
 */
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表示一段标题文本占一整行，文本有默认的样式
	/// </summary>
	public class Title : LabelTag
	{
		protected override string GetCssClass()
		{
			return "Title";
		}
	}
}
