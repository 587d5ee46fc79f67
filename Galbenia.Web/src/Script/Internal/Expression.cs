/*
 * Base for script expressions: subclasses supply Evaluate, and the helpers convert the result to
 * string, bool or enumerator after unwrapping nested expressions.
 */
using System;
using System.Collections;

using Galbenia.Collections;
using Galbenia.Common;

namespace Galbenia.Web.Script.Internal
{
	
	internal abstract class Expression : IExpression
	{
		public virtual string EvaluateAsString(ScriptContext context)
		{
			object value = this.EvaluateRecurse(context);
			return (value != null ? value.ToString() : null);
		}

		/// <summary>
		/// Unwraps one level here and lets the inner expression's EvaluateRecurse continue, so
		/// chains of expressions resolve to their first non-expression value.
		/// </summary>
		public object EvaluateRecurse(ScriptContext context)
		{
			object value = this.Evaluate(context);
			if (value is IExpression)
			{
				IExpression expr = (IExpression) value;
				return expr.EvaluateRecurse(context);
			}
			else
			{
				return value;
			}
		}

		public bool EvaluateAsBool(ScriptContext context)
		{
			object obj = this.EvaluateRecurse(context);
			if (obj is bool)
			{
				return (bool) obj;
			}
			else if (obj is string)
			{
				string text = (string) obj;
				// The text true, 1, yes or on, in any case, is true; other types, including the
				// number 1, give false.
				return ("true".Equals(text, StringComparison.OrdinalIgnoreCase) ||
					"1".Equals(text, StringComparison.OrdinalIgnoreCase) ||
					"yes".Equals(text, StringComparison.OrdinalIgnoreCase) ||
					"on".Equals(text, StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				return false;
			}
		}

		public virtual IEnumerator EvaluateAsEnumerator(ScriptContext context)
		{
			object value = this.EvaluateRecurse(context);
			if (value == null)
			{
				return new EmptyEnumerator();
			}
			else if (value is string)
			{
				string[] tokens = ((string)value).Split(',');
				tokens = StringUtils.TrimAll(tokens);
				return tokens.GetEnumerator();
			}
			else if (value is IEnumerable)
			{
				return ((IEnumerable)value).GetEnumerator();
			}
			else if (value is IEnumerator)
			{
				return (IEnumerator) value;
			}
			else
			{
				return new SingletonEnumerator(value);
			}
		}

		public abstract object Evaluate(ScriptContext context);

		public abstract string ExpressionText
		{
            get;
		}
	}
}
