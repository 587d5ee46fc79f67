/*
 * Parent of when and otherwise tags, sharing one flag with them that records whether a branch has
 * already run.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.Core
{
	public class ChooseTag : Tag
	{
		private bool blockEvaluated = false;

		// Methods
		public override void DoTag(HtmlTextWriter writer)
		{
			// The flag is reset before the body runs, so each run of the choose block starts with
			// no branch taken.
			this.BlockEvaluated = false;
			InvokeBody(writer);
		}

		// Properties
		internal bool BlockEvaluated
		{
			get
			{
				return this.blockEvaluated;
			}
			set
			{
				this.blockEvaluated = value;
			}
		}
	}
}
