/*
 * Internal factory that turns expression text into an IExpression.
 */
namespace Galbenia.Web.Script {
	internal interface IExpressionFactory {
        IExpression CreateExpression(string text);
	}
}
