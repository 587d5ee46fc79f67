/*
 * A conditional branch inside a choose block that runs its body when its test expression is true
 * and no earlier branch has run.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.Core
{
	public class WhenTag : Tag
	{
		private IExpression test = null;

		// Methods
		public override void DoTag(HtmlTextWriter writer)
		{
			ChooseTag ancestorWithType = (ChooseTag) this.FindAncestorWithType(typeof(ChooseTag));
			if (ancestorWithType == null)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <choose> tag");
			}
			// A null test is treated as false, and the branch is skipped without error.
			if (!ancestorWithType.BlockEvaluated && (this.test != null))
			{
				// Only a true result claims the block; a false one leaves the flag clear for later
				// when or otherwise tags.
				if (this.test.EvaluateAsBool(this.context))
				{
					ancestorWithType.BlockEvaluated = true;
					InvokeBody(writer);
				}
			}
		}

		// Properties
		public IExpression Test
		{
			get
			{
				return this.test;
			}
			set
			{
				this.test = value;
			}
		}
	}
}
