/*
 * Handles a case branch inside a SwitchTag. It needs a Value expression and evaluates it against
 * the switch value. The body renders on a match, when both values are null, or when the previous
 * branch fell through. On rendering, the branch records the match on the switch and passes on its
 * own fall-through flag.
 */
using System;

namespace Galbenia.Web.Script.Core
{
	/// <summary>
	/// 定义 &lt;script:Case&gt; 标签类型。
	/// </summary>
	public class CaseTag : Tag
	{
		private IExpression value;
		private bool fallThru;

		public override void DoTag(HtmlTextWriter writer)
		{
			if (value == null)
				throw new MissingAttributeException("Value");

			SwitchTag switchTag = (SwitchTag)this.FindAncestorWithType(typeof(SwitchTag));
			if (null == switchTag)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <Switch> tag");
			}
			if (switchTag.HasDefaultEncountered)
			{
				throw new ScriptTagException("<Default> should be the last tag within a <Switch>");
			}
			object v = value.Evaluate(context);
			// Equals is called on the switch value, so a null switch value matches only a null
			// case value.
			if (!switchTag.IsFallingThru && (switchTag.Value != null || v != null) && (switchTag.Value == null || !switchTag.Value.Equals(v)))
			{
				return;
			}
			switchTag.CaseMatched();
			switchTag.IsFallingThru = fallThru;
			this.InvokeBody(writer);
		}

		/// <summary>
		/// 获取或设置与 Switch 声明进行比较以决定是否执行内容的表达式。
		/// </summary>
		public IExpression Value
		{
			get { return value; }
			set { this.value = value; }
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
