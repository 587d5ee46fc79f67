/*
 * Evaluates the Test expression against the tag's context at render time and writes the body only
 * when the result is true.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Script.Core
{
	/// <summary>
	/// 条件标签：Test 为真时输出内容。没有 Test 时不输出。
	/// </summary>
	public class IfTag : Tag
	{
		private IExpression test = null;

		public override void DoTag(HtmlTextWriter writer)
		{
			if (this.test != null && this.test.EvaluateAsBool(this.context))
			{
				InvokeBody(writer);
			}
		}

		public IExpression Test
		{
			get { return this.test; }
			set { this.test = value; }
		}
	}
}
