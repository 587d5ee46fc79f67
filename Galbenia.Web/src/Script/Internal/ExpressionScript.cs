/*
 * A script step that evaluates one expression as a string against the context and writes it as
 * text to the HTML writer.
 */
namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 输出一个表达式的值（null 不输出）。
	/// </summary>
	internal class ExpressionScript : IScript
	{
		private readonly IExpression expression;

		public ExpressionScript(IExpression expression)
		{
			this.expression = expression;
		}

		public override string ToString()
		{
			return base.ToString() + "[expression=" + expression.ExpressionText + "]";
		}

		public IScript Compile()
		{
			// There is nothing to prepare, so compiling returns the same instance.
			return this;
		}

		public void Run(ScriptContext context, HtmlTextWriter writer)
		{
			string text = expression.EvaluateAsString(context);
			// A null result writes nothing, while an empty string is still passed to WriteText.
			if (text != null)
			{
				writer.WriteText(text);
			}
		}
	}
}
