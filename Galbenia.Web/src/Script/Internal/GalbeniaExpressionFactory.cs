/*
 * Builds a GalbeniaExpression around an ExpressionBase made from the given text, and reports any
 * failure as a ScriptException that includes the text.
 */
using System;
using Galbenia.Expressions;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 创建Carpa表达式的工厂类。
	/// </summary>
	internal class GalbeniaExpressionFactory : IExpressionFactory
	{
		#region IExpressionFactory 成员

		public IExpression CreateExpression(string text)
		{
			GalbeniaExpression argExpression = null;
			try
			{
				// A new expression object is built on every call, and nothing is cached.
				argExpression = new GalbeniaExpression(new ExpressionBase (text));
			}
			catch(Exception exception)
			{
				throw new ScriptException("Unable to create expression: " + text, exception);
			}
			return argExpression;
		}

		#endregion
	}
}
