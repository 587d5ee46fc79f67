/*
 * Base for validators whose check can be inverted. The negated flag is fixed at construction, and
 * it decides which of the two default message templates, both supplied by subclasses, is used.
 */
using Galbenia.Configuration;

namespace Galbenia.Web.Validation.Validators
{
    public abstract class ValueValidator : Validator
    {
        /// <summary>
        /// negated表示验证是不是取反的，negated也有可能需要支持动态属性，但目前看起来好像没有这种使用场景。
        /// </summary>
        private bool negated;

        protected ValueValidator(string messageTemplate, string tag, bool negated)
            : base(messageTemplate, tag)
        {
            this.negated = negated;
        }

        /// <summary>
        /// Indicates whether the validation check is to be negated.
        /// </summary>
        public bool Negated
        {
            get { return negated; }
        }

        /// <summary>
        /// Sealed, so subclasses cannot override this and supply the two templates below instead.
        /// When negated is true, the negated template is returned.
        /// </summary>
        protected override sealed string DefaultMessageTemplate
        {
            get
            {
                if (negated)
                {
                    return DefaultNegatedMessageTemplate;
                }
                return DefaultNonNegatedMessageTemplate;
            }
        }

        protected abstract string DefaultNonNegatedMessageTemplate { get; }

        protected abstract string DefaultNegatedMessageTemplate { get; }
    }
}
