/*
 * Evaluates a value and stores it, either as a script context variable or on a target object, and
 * removes context variables by name. SetTag.DoTag first checks that exactly one of 'var' or
 * 'target' plus 'property' is given, then takes the value from Value, falling back to
 * DefaultValue, or from its rendered body, and finally assigns it. RemoveTag evaluates its Var
 * expression to get the name of the variable to drop.
 */
using System.Collections;
using System.Web;
using System.Web.UI;

using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.Core {
    /// <summary>
    /// 变量设置标签
    /// </summary>
    public class SetTag : Tag {
        private string var;
        private IExpression value;
        private IExpression defaultValue;
        private object target;
        private string property;

        /// <summary>
        /// 属性。要赋值的变量
        /// </summary>
        public string Var {
            get { return var; }
            set { var = value; }
        }

        /// <summary>
        /// 属性。要设置的值。必须是 <see cref="IExpression" /> 接口的实现
        /// </summary>
        public IExpression Value {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 属性。如果计算 <see cref="Value" /> 属性值后为空，则把此表达式的值复制到变量中
        /// </summary>
        public IExpression DefaultValue {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        
        /// <summary>
        /// 属性。要赋值的属性的所有者对象。必须配合 <see cref="Property" /> 属性使用
        /// </summary>
        public object Target {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// 属性。要赋值的属性名
        /// </summary>
        public string Property {
            get { return property; }
            set { property = value; }
        }

        /// <summary>
        /// 执行
        /// </summary>
        public override void DoTag(HtmlTextWriter writer) {
            // Validation runs before anything is evaluated, so a bad attribute combination throws
            // before any expression or body is evaluated or rendered.
            if (var != null) {
                if (target != null || property != null) {
                    throw new ScriptTagException("The 'target' and 'property' attributes cannot be used in combination with the 'var' attribute");
                }
            } else {
                // Neither a 'var' nor a 'target' attribute was specified.
                if (target == null) {
                    throw new ScriptTagException("Either a 'var' or a 'target' attribute must be defined for this tag");
                } else {
                    // The target attribute was specified, but no accompanying property attribute.
                    if (property == null) {
                        throw new ScriptTagException("The 'target' attribute requires the 'property' attribute");
                    }
                }
            }

            object val = null;

            // With a Value expression the body is never rendered. Without one, the body text
            // becomes the value and DefaultValue is ignored.
            if (value != null) {
                val = value.Evaluate(context);

                // For example, if Value evaluates to "" then IsEmpty is true and DefaultValue is
                // evaluated instead; a Value of 0 is kept.
                if (defaultValue != null && IsEmpty(val)) {
                    val = defaultValue.Evaluate(context);
                }
            } else {
                val = GetBodyText(writer.Indenting);
            }

            // Var wins whenever it is set; the target branch is reached only after validation has
            // ensured target and property are both present.
            if (var != null) {
                context[var] = val;
            } else {
                SetPropertyValue(target, property, val);
            }
        }

        /// <summary>
        /// 是否为空
        /// </summary>
        protected bool IsEmpty(object value) {
            // Only null and zero-length strings count as empty; numbers, false and empty
            // collections are kept as values.
            if (value == null) {
                return true;
            } else if (value is string) {
                string s = (string) value;
                return s.Length == 0;
            } else {
                return false;
            }
        }
        
        /// <summary>
        /// 设置对象的属性
        /// </summary>
        protected void SetPropertyValue(object target, string property, object value) {
            // For dictionary targets the property name is used as the key.
            if (target is IDictionary) {
                IDictionary map = (IDictionary) target;
                // The indexer adds the key or overwrites an existing entry.
                map[property] = value;
            } else {
                // Any other target has its named property set through reflection.
                Galbenia.Common.ReflectionUtils.SetPropValue(target, property, value);
            }
        }
    }
    
    /// <summary>
    /// &lt;remove&gt; 标签。用于从当前执行上下文环境中移除环境变量
    /// </summary>
    public class RemoveTag : Tag {
        private IExpression var;

        /// <summary>
        /// 属性。要移除的环境变量（类型为 <see cref="IExpression" /> 接口实现）
        /// </summary>
        public IExpression Var {
            get { return var; }
            set { var = value; }
        }

        /// <summary>
        /// 执行
        /// </summary>
        public override void DoTag(HtmlTextWriter writer) {
            // The name is an expression, so it can be computed at run time before removal.
            if (var != null) {
                context.RemoveVariable(var.EvaluateAsString(context));
            } else {
                throw new MissingAttributeException("Var");
            }
        }
    }
}
