/*
 * Base for single-value validators that can be negated. The flag is fixed at construction, with no
 * setter. DefaultMessageTemplate is sealed and uses the flag to choose between the subclass's
 * negated and non-negated default wording.
 */
using Galbenia.Web.Validation;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值验证器，用于仅验证一个对象或一种值。
    /// </summary>
    /// <typeparam name="T">验证目标的类型。</typeparam>
    public abstract class ValueValidator<T> : Validator<T>
    {
        private bool negated;

        /// <summary>
        /// 获得在没有设置提示模板时，非取反验证器的默认模板。
        /// </summary>
        protected abstract string DefaultNonNegatedMessageTemplate { get; }

        /// <summary>
        /// 获得在没有设置提示模板时，取反验证器的默认模板。
        /// </summary>
        protected abstract string DefaultNegatedMessageTemplate { get; }

        /// <summary>
        /// 初始化数据验证器。
        /// </summary>
        /// <param name="messageTemplate">提示信息模板。</param>
        /// <param name="tag">对象标签。</param>
        /// <param name="negated">指示是否取反。</param>
        protected ValueValidator(string messageTemplate, string tag, bool negated)
            : base(messageTemplate, tag) {
            this.negated = negated;
        }

        public bool Negated
        {
            get
            {
                return negated;
            }
        }

        /// <summary>
        /// Sealed, so every subclass gets this choice and only supplies the two wordings, such as
        /// MinLengthValidator's "greater than" versus "cannot be greater than".
        /// </summary>
        protected sealed override string DefaultMessageTemplate
        {
            get
            {
                if (negated)
                {
                    return DefaultNegatedMessageTemplate;
                }
                else
                {
                    return DefaultNonNegatedMessageTemplate;
                }
            }
        }
    }
}
