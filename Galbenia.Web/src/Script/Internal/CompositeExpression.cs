using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 文字与 ${...} 表达式交替组成的表达式，例如 "共 ${count} 条"：求值为各部分文字的连接。
	/// </summary>
	internal sealed class CompositeExpression : Expression
	{
		private readonly List<IExpression> expressions;

		public CompositeExpression(List<IExpression> expressions)
		{
			this.expressions = expressions;
		}

		public IList<IExpression> Expressions
		{
			get { return expressions; }
		}

		public override object Evaluate(ScriptContext context)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IExpression expression in expressions)
			{
				sb.Append(expression.EvaluateAsString(context));
			}
			return sb.ToString();
		}

		public override string ExpressionText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (IExpression expression in expressions)
				{
					sb.Append(expression.ExpressionText);
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Splits text into constants and ${...} expressions (made by factory). Text without
		/// "${" gives one ConstantExpression, a lone "${...}" gives that expression itself (so its
		/// value keeps its type), anything else a CompositeExpression; null gives null. Braces and
		/// quotes inside an expression are matched, so "${a == '}'}" is one expression.
		/// </summary>
		public static IExpression Parse(string text, IExpressionFactory factory)
		{
			if (text == null)
				return null;
			List<IExpression> parts = new List<IExpression>();
			StringBuilder constant = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				int start = text.IndexOf("${", i, System.StringComparison.Ordinal);
				if (start < 0)
				{
					constant.Append(text, i, text.Length - i);
					break;
				}
				constant.Append(text, i, start - i);
				int end = FindExpressionEnd(text, start + 2);
				if (end < 0)
					throw new ScriptException(string.Format("表达式没有结束：{0}", text.Substring(start)));
				if (constant.Length > 0)
				{
					parts.Add(new ConstantExpression(constant.ToString()));
					constant.Length = 0;
				}
				parts.Add(factory.CreateExpression(text.Substring(start + 2, end - start - 2)));
				i = end + 1;
			}
			if (constant.Length > 0 || parts.Count == 0)
				parts.Add(new ConstantExpression(constant.ToString()));
			return parts.Count == 1 ? parts[0] : new CompositeExpression(parts);
		}

		private static int FindExpressionEnd(string text, int from)
		{
			int depth = 0;
			char quote = '\0';
			for (int i = from; i < text.Length; i++)
			{
				char c = text[i];
				if (quote != '\0')
				{
					if (c == '\\')
						i++;
					else if (c == quote)
						quote = '\0';
					continue;
				}
				if (c == '\'' || c == '"')
					quote = c;
				else if (c == '{')
					depth++;
				else if (c == '}')
				{
					if (depth == 0)
						return i;
					depth--;
				}
			}
			return -1;
		}
	}
}
