/*
 * Holds the message template and tag shared by validation attributes.
 * ValidatorAttribute.CreateValidator copies both onto each validator it creates, and nothing here
 * checks them, so null stays null.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 验证特性基类。
    /// </summary>
    public abstract class BaseValidationAttribute : Attribute
    {
        private string messageTemplate;
        private string tag;

        /// <summary>
        /// 提示信息模板。
        /// </summary>
        public string MessageTemplate
        {
            get
            {
                return messageTemplate;
            }
            set
            {
                messageTemplate = value;
            }
        }

        /// <summary>
        /// 对象标签。
        /// </summary>
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
    }
}
