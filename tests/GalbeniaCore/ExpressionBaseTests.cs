/*
 * Evaluates ExpressionBase texts against a small IVariableHolder of named values. Members resolve
 * on an IPropertyGetter, on a Hashtable, and on a Type for static calls. A malformed text must
 * fail in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Expressions;
using Xunit;

namespace D9.Tests.GalbeniaCore
{
    public class ExpressionBaseTests
    {
        /// <summary>
        /// Dictionary-backed variables: Add overwrites a name and returns this so calls chain, and
        /// GetVariable throws for an unknown name.
        /// </summary>
        private sealed class Variables : IVariableHolder
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public Variables Add(string name, object value)
            {
                values[name] = value;
                return this;
            }

            public bool Exists(string name)
            {
                return values.ContainsKey(name);
            }

            public object GetVariable(string name)
            {
                return values[name];
            }
        }

        private sealed class Row : IPropertyGetter
        {
            /// <summary>
            /// Answers 3 for Qty and null for any other name.
            /// </summary>
            public object GetValue(string name)
            {
                return name == "Qty" ? (object)3 : null;
            }
        }

        [Fact]
        public void Evaluate_FollowsOperatorPrecedenceMembersAndStaticCalls()
        {
            Variables vars = new Variables()
                .Add("row", new Row())
                .Add("bill", new Hashtable { { "Price", 2.5m } })
                .Add("Math", typeof(Math));

            // Multiplication binds first: 3 × 2.5 + 1 = 8.5, expected as a decimal.
            Assert.Equal(8.5m, new ExpressionBase("row.Qty * bill.Price + 1").Evaluate(vars));
            // Math.Max(3, 2) is 3, and bill.Missing, absent from the Hashtable, must read as null,
            // so the negated test is true.
            Assert.Equal(true, new ExpressionBase("Math.Max(row.Qty, 2) == 3 && !(bill.Missing != null)").Evaluate(vars));
            Assert.Equal("n=3", new ExpressionBase("'n=' + row.Qty").Evaluate(vars));
            Assert.Equal("no", new ExpressionBase("empty nothing ? 'no' : 'yes'").Evaluate(vars));
        }

        [Fact]
        public void Constructor_RejectsASyntaxErrorBeforeAnyEvaluation()
        {
            Assert.Throws<ExpressionException>(() => new ExpressionBase("a + * b"));
            Assert.Throws<ExpressionException>(() => new ExpressionBase("(a"));
        }
    }
}
