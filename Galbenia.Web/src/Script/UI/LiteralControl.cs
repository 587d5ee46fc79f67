/*
 * Control that writes no wrapper markup and no init script of its own. All three overrides are
 * empty.
 */
namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 不显示本身，直接从子标签开始输出
	/// </summary>
	public abstract class LiteralControl : Control
	{
		protected override void BeginRender(HtmlTextWriter writer)
		{

		}

		protected override void EndRender(HtmlTextWriter writer)
		{

		}

		public override void RegisterInitScript(HtmlTextWriter writer)
		{

		}
	}
}
