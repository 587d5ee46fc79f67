/*
 * A LengthValidator with the lower bound ignored, so only the upper bound is checked. Its default
 * messages show the bound and whether it is inclusive.
 */
namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 最大长度验证器。
    /// </summary>
    public class MaxLengthValidator : LengthValidator
    {
        /// <param name="upperBound">最大长度。</param>
        /// <param name="upperBoundType">指定最大长度是否包含在内。</param>
        /// <param name="negated">指定是否取反验证结果。</param>
        public MaxLengthValidator(int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : base(0, RangeBoundaryType.Ignore, upperBound, upperBoundType, null, negated)
        {
        }

        protected override string GetMessage(object target, string key)
        {
            // {1} is the upper bound and {2} its boundary type. The default templates use only {0}
            // and {1}.
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.UpperBound, rangeChecker.UpperBoundType, target);
        }

        private string GetUpperBoundTypeString()
        {
            // Inclusive adds "等于" (equal to) to the default templates. Exclusive and Ignore add
            // nothing.
            return rangeChecker.UpperBoundType == RangeBoundaryType.Inclusive ? "等于" : "";
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”长度必须小于" + GetUpperBoundTypeString() + "“{1}”"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”长度不能小于" + GetUpperBoundTypeString() + "“{1}”"; }
        }
    }
}
