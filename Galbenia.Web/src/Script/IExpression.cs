/*
 * Expression contract exposing its source text and evaluation against a ScriptContext as object,
 * string, bool, enumerator or recursive result.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script {
    public interface IExpression {
        string ExpressionText {
            get;
        }
        object Evaluate(ScriptContext context);
        string EvaluateAsString(ScriptContext context);
        bool EvaluateAsBool(ScriptContext context);
        System.Collections.IEnumerator EvaluateAsEnumerator(ScriptContext context);
        object EvaluateRecurse(ScriptContext context);
    }
}
