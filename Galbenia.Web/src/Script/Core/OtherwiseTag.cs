/*
 * Fallback branch of a choose block: its body runs only if no earlier branch has set the parent's
 * flag.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.Core
{
	public class OtherwiseTag : Tag
	{
		// Methods
		public override void DoTag(HtmlTextWriter writer)
		{
			ChooseTag ancestorWithType = (ChooseTag) FindAncestorWithType(typeof(ChooseTag));
			if (ancestorWithType == null)
			{
				throw new ScriptTagException("This tag must be enclosed inside a <choose> tag");
			}
			// Setting the flag before the body runs stops any later sibling branch from also
			// running.
			if (!ancestorWithType.BlockEvaluated)
			{
				ancestorWithType.BlockEvaluated = true;
				base.InvokeBody(writer);
			}
		}
	}
}
