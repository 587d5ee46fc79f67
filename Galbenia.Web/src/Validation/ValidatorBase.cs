using System;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 验证器基类：提示模板、对象标签与验证入口。
    /// </summary>
    public abstract class Validator
    {
        private string messageTemplate;
        private string tag;

        protected Validator(string messageTemplate, string tag)
        {
            this.messageTemplate = messageTemplate;
            this.tag = tag;
        }

        /// <summary>
        /// 提示模板；没有设置时为 <see cref="DefaultMessageTemplate"/>。{0} 为对象标签。
        /// </summary>
        public string MessageTemplate
        {
            get { return string.IsNullOrEmpty(messageTemplate) ? DefaultMessageTemplate : messageTemplate; }
            set { messageTemplate = value; }
        }

        /// <summary>
        /// 对象标签，出现在提示中。
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// 没有设置提示模板时使用的模板。
        /// </summary>
        protected abstract string DefaultMessageTemplate { get; }

        public ValidationResults Validate(object target)
        {
            ValidationResults validationResults = new ValidationResults();
            Validate(target, validationResults);
            return validationResults;
        }

        public void Validate(object target, ValidationResults validationResults)
        {
            Validate(target, null, validationResults);
        }

        /// <param name="key">项名，例如集合中的 "[2]"；与 Tag 一起组成提示中的标签。</param>
        public void Validate(object target, string key, ValidationResults validationResults)
        {
            if (null == validationResults) throw new ArgumentNullException("validationResults");
            DoValidate(target, key, validationResults);
        }

        protected internal abstract void DoValidate(object target, string key, ValidationResults validationResults);

        /// <summary>
        /// The message for a failed target: MessageTemplate with {0} = the tag and {1} = target.
        /// </summary>
        protected virtual string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), target);
        }

        /// <summary>
        /// Tag and key joined: "Items" and "[2]" give "Items[2]", "Order" and "Date" give
        /// "Order.Date"; either alone is used as it is.
        /// </summary>
        protected string GetTag(string key)
        {
            if (string.IsNullOrEmpty(key))
                return tag;
            if (string.IsNullOrEmpty(tag))
                return key;
            return key.StartsWith("[", StringComparison.Ordinal) ? tag + key : tag + "." + key;
        }

        protected void LogValidationResult(ValidationResults validationResults, string message, object target)
        {
            validationResults.AddResult(new ValidationResult(message, target, tag, this));
        }
    }
}
