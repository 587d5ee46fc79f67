/*
 * An expression that holds a fixed value and returns it unchanged on every evaluation, whatever
 * the context.
 */
namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 不含 ${...} 的文字（或任意常量值）：求值即得到它本身。
	/// </summary>
	internal sealed class ConstantExpression : Expression
	{
		private readonly object value;

		public ConstantExpression(object value)
		{
			this.value = value;
		}

		public object Value
		{
			get { return value; }
		}

		public override object Evaluate(ScriptContext context)
		{
			return value;
		}

		public override string ExpressionText
		{
			// A null value gives an empty text rather than null.
			get { return value == null ? string.Empty : value.ToString(); }
		}

		public override string ToString()
		{
			return base.ToString() + "[value=" + value + "]";
		}
	}
}
