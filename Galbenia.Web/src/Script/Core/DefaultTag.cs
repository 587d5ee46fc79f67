/*
 * Handles the default branch of a SwitchTag. Only one is allowed per switch. Its body renders when
 * no case has matched or when the previous branch fell through.
 */
namespace Galbenia.Web.Script.Core
{
	/// <summary>
	/// 定义 &lt;script:Default&gt; 标签类型。
	/// </summary>
	public class DefaultTag : Tag
	{
		private bool fallThru;

		public override void DoTag(HtmlTextWriter writer)
		{
			SwitchTag switchTag = (SwitchTag)this.FindAncestorWithType(typeof(SwitchTag));
			if (null == switchTag)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <Switch> tag");
			}
			if (switchTag.HasDefaultEncountered)
			{
				throw new ScriptTagException("Only one <Default> tag is allowed per <Switch>.");
			}
			// This flag is set before the match test, so a later Case or a second Default throws
			// even when this body is skipped.
			switchTag.HasDefaultEncountered = true;
			if (!switchTag.IsFallingThru && switchTag.HasSomeCaseMatched)
				return;
			switchTag.CaseMatched();
			switchTag.IsFallingThru = fallThru;
			this.InvokeBody(writer);
		}

		/// <summary>
		/// 获取或设置一个值，该值指示是否穿透执行（即陆续匹配后续块执行）。
		/// </summary>
		public bool FallThru
		{
			get { return fallThru; }
			set { fallThru = value; }
		}
	}
}
