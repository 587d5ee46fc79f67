/*
 * Wraps a parsed expression so it can be evaluated against a ScriptContext. Each evaluation builds
 * a small variable holder that looks names up in the context first, then in a shared static table.
 */
using System;
using System.Collections;
using System.Web;
using Galbenia.Common;
using Galbenia.Logging;
using Galbenia.Web.Common;
using Galbenia.Expressions;

namespace Galbenia.Web.Script.Internal {
    internal class GalbeniaExpression : Expression {
        private static System.Collections.Hashtable StaticVariables;

        /// <summary>
        /// The static table is filled once per type; "Math" is its only entry and maps to the
        /// System.Math type.
        /// </summary>
        static GalbeniaExpression() {
            StaticVariables = new System.Collections.Hashtable();
            StaticVariables.Add("Math", typeof(System.Math));
        }
        private class GalbeniaExpressionContext : IVariableHolder {
            private ScriptContext context;

            public GalbeniaExpressionContext(ScriptContext context) {
                this.context = context;
            }
		
            public bool Exists(string name) {
                return context.VariableExists(name) || StaticVariables.ContainsKey(name);
            }

            public object GetVariable(string name) {
                // A context value of null falls through to the static table, so an unset "Math"
                // still yields the type.
                object result = this.context[name];
                if (result == null) result = StaticVariables[name];
                return result;
            }
        }
        private ExpressionBase expression;

        public GalbeniaExpression(ExpressionBase expression) {
            this.expression = expression;
        }

        public override string ToString() {
            return base.ToString() + "[" + expression.ExpressionText + "]";
        }

        public override string ExpressionText {
            // Reports the text in its ${...} form.
            get { return "${" + expression.ExpressionText + "}"; }
        }

        public override object Evaluate(ScriptContext context) {
            // A fresh holder is created per call, binding the lookup to the given context.
            return expression.Evaluate(new GalbeniaExpressionContext(context));
        }
    }
}
