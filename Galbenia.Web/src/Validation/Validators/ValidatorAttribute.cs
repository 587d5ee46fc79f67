/*
 * Base for validation attributes that serve both server and client. CreateValidator asks the
 * subclass for a validator and copies the attribute's Tag and MessageTemplate onto it.
 * RenderScript builds the client description when both the namespace and the type name are
 * non-empty. It then lets the subclass fill the property dictionary through InitScript and pairs
 * the full type name with that dictionary. Otherwise it returns null, and no script is produced.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 验证器特性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public abstract class ValidatorAttribute : BaseValidationAttribute
    {
        /// <summary>
        /// 根据属性的配置信息，创建验证器。
        /// </summary>
        /// <returns>验证器。</returns>
        protected abstract Validator DoCreateValidator(Type targetType);

        /// <summary>
        /// 创建对象验证器。
        /// </summary>
        /// <returns>对象验证器。</returns>
        public Validator CreateValidator(Type targetType)
        {
            // The attribute's Tag and MessageTemplate replace whatever the created validator had,
            // and are copied even when null.
            Validator validator = DoCreateValidator(targetType);
            validator.Tag = Tag;
            validator.MessageTemplate = MessageTemplate;
            return validator;
        }

        /// <summary>
        /// 在 <see cref="RenderScript()"/> 方法与 <see cref="properties"/> 字典被访问之前，需通过调用此方法预先初始化属性字典。
        /// </summary>
        protected abstract void InitScript();

        /// <summary>
        /// 验证器属性字典，用于 <see cref="RenderScript()"/> 方法。
        /// </summary>
        protected Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// 验证器脚本类型的命名空间，默认为 "Sys.UI.Validation.Validators"。
        /// </summary>
        /// <returns>命名空间，必须与脚本完全一致。</returns>
        protected virtual string GetScriptNamespace()
        {
            return "Sys.UI.Validation.Validators";
        }

        /// <summary>
        /// 验证器脚本类型名称，默认为 <b>null</b>，由派生类重写以指定名称。
        /// </summary>
        /// <returns>类型名称。</returns>
        protected virtual string GetScriptTypeName()
        {
            return null;
        }

        /// <summary>
        /// 添加特有的脚本字典属性，如果属性值非 <b>null</b> 则插入到字典，否则丢弃。
        /// </summary>
        /// <param name="name">属性名称。</param>
        /// <param name="value">属性值。</param>
        protected void AddScriptProperty(string name, string value)
        {
            // Empty strings are dropped as well as null, so this string overload never emits "".
            if (!string.IsNullOrEmpty(value))
            {
                AddScriptProperty(name, (object)value);
            }
        }

        /// <summary>
        /// 添加特有的脚本字典属性，如果属性值非 <b>null</b> 且与默认值不一致即插入到字典，否则丢弃。
        /// </summary>
        /// <param name="name">属性名称。</param>
        /// <param name="value">属性值。</param>
        /// <param name="defaultValue">默认值。</param>
        protected void AddScriptProperty(string name, object value, object defaultValue)
        {
            // defaultValue must be non-null because Equals is called on it. A value equal to the
            // default is left out; negated false against default false adds nothing.
            if (!defaultValue.Equals(value))
            {
                AddScriptProperty(name, value);
            }
        }

        /// <summary>
        /// 添加特有的脚本字典属性，如果属性值非 <b>null</b> 则插入到字典，否则丢弃。
        /// </summary>
        /// <param name="name">属性名称。</param>
        /// <param name="value">属性值。</param>
        protected void AddScriptProperty(string name, object value)
        {
            if (value != null)
            {
                // Uses indexer assignment, so adding the same name twice keeps the last value
                // instead of throwing.
                properties[name] = value;
            }
        }

        internal ValidatorScript RenderScript()
        {
            string scriptNamespace = GetScriptNamespace();
            string scriptTypeName = GetScriptTypeName();

            if (!string.IsNullOrEmpty(scriptNamespace) && !string.IsNullOrEmpty(scriptTypeName))
            {
                // The same dictionary instance is filled on each call and handed to each
                // ValidatorScript, so repeated renders overwrite the same keys and every returned
                // script shares that dictionary. For example, the default namespace plus
                // "NotNullValidator" gives Sys.UI.Validation.Validators.NotNullValidator.
                InitScript();
                return new ValidatorScript(scriptNamespace + '.' + scriptTypeName, properties);
            }
            return null;
        }
    }
}
