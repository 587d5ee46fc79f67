/*
 * Adds a Negated switch to validator attributes and sends it to the script only when it is true.
 * Unlike its base, this attribute cannot be placed on classes.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值验证器特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field
        | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public abstract class ValueValidatorAttribute : ValidatorAttribute
    {
        private bool negated;

        protected override void InitScript()
        {
            // Negated true adds negated: true, while false adds nothing because it equals the
            // default.
            AddScriptProperty("negated", negated, false);
        }

        /// <summary>
        /// 是否取反验证结果。
        /// </summary>
        public bool Negated
        {
            get 
            {
                return negated;
            }
            set
            {
                negated = value;
            }
        }
    }
}
