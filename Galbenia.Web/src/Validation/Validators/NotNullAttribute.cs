/*
 * Non-null check for both server and client. It creates a NotNullValidator carrying the
 * attribute's Negated setting, names the script type NotNullValidator, and inherits the negated
 * script property from its base.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 非空验证器特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class NotNullAttribute : ValueValidatorAttribute
    {
        protected override string GetScriptTypeName()
        {
            return "NotNullValidator";
        }

        protected override Validator DoCreateValidator(Type targetType)
        {
            return new NotNullValidator(Negated);
        }
    }
}
