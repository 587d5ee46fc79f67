/*
 * Length validator with only a lower bound. Every constructor funnels into the base with the given
 * lower bound and an ignored upper bound of 0. Messages name the tag and the bound. The default
 * wording changes with whether the bound is inclusive and whether the result is negated.
 */
using Galbenia.Web.Validation;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 值长度验证器。
    /// </summary>
    public class MinLengthValidator : LengthValidator
    {
        /// <summary>
        /// 初始化验证器。
        /// </summary>
        /// <param name="lowerBound">最小长度。</param>
        public MinLengthValidator(int lowerBound)
            : this(lowerBound, RangeBoundaryType.Inclusive) {
        }

        /// <summary>
        /// 初始化验证器。
        /// </summary>
        /// <param name="lowerBound">最小长度。</param>
        /// <param name="lowerBoundType">指定最小长度是否包含在内。</param>
        public MinLengthValidator(int lowerBound, RangeBoundaryType lowerBoundType)
            : this(lowerBound, lowerBoundType, false) {
        }

        /// <summary>
        /// 初始化验证器。
        /// </summary>
        /// <param name="lowerBound">最小长度。</param>
        /// <param name="lowerBoundType">指定最小长度是否包含在内。</param>
        /// <param name="negated">指定是否取反验证结果。</param>
        public MinLengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, bool negated)
            : this(lowerBound, lowerBoundType, null, negated) {
        }

        /// <summary>
        /// 初始化验证器。
        /// </summary>
        /// <param name="lowerBound">最小长度。</param>
        /// <param name="lowerBoundType">指定最小长度是否包含在内。</param>
        /// <param name="messageTemplate">提示模板。</param>
        /// <param name="negated">指定是否取反验证结果。</param>
        public MinLengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, string messageTemplate, bool negated)
            : base(lowerBound, lowerBoundType, 0, RangeBoundaryType.Ignore, messageTemplate, negated) {
        }

        protected override string GetMessage(object target, string key)
        {
            // Format slots: {0} is the tag from GetTag(key), {1} the lower bound, {2} the bound
            // type, and {3} the validated value. With the non-negated default template, tag "Name"
            // and an inclusive bound of 3 give “Name”长度必须大于等于“3”.
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.LowerBound, rangeChecker.LowerBoundType, target);
        }

        private string GetLowerBoundTypeString()
        {
            // An inclusive bound adds the word for "equal to", so the message reads "greater than
            // or equal to"; an exclusive bound reads just "greater than". The bound is read from
            // rangeChecker each time a template is requested.
            return rangeChecker.LowerBoundType == RangeBoundaryType.Inclusive ? "等于" : "";
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
                return "“{0}”长度必须大于" + GetLowerBoundTypeString() + "“{1}”";
            }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get
            {
                return "“{0}”长度不能大于" + GetLowerBoundTypeString() + "“{1}”";
            }
        }

    }
}
