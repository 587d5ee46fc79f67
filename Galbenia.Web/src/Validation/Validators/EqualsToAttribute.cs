/*
 * Client-only comparison. DoCreateValidator returns null, so no server validator object is built,
 * and the script carries only the name of the item to compare against.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值相等验证器特性，仅用于脚本验证。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class EqualsToAttribute : ValueValidatorAttribute
    {
        private string name;

        /// <summary>
        /// 初始化特性。
        /// </summary>
        /// <param name="name">要比较的项名。</param>
        public EqualsToAttribute(string name)
        {
            this.name = name;
        }

        protected override Validator DoCreateValidator(Type targetType)
        {
            return null;
        }

        protected override string GetScriptTypeName()
        {
            return "EqualsToValidator";
        }

        protected override void InitScript()
        {
            // Replaces the base InitScript without calling it, so Negated is not sent. An empty
            // name adds no property.
            AddScriptProperty("name", name);
        }
    }
}
