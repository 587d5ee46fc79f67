/*
 * Checks a string's length against a RangeChecker<int>. Null counts as length 0, and a failure is
 * logged when the in-range result equals Negated.
 */
namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度验证器：长度在范围内（取反时在范围外）为通过。null 按长度 0 计。
    /// </summary>
    public class LengthValidator : ValueValidator<string>
    {
        /// <summary>
        /// Protected so that derived validators such as MaxLengthValidator can read the bounds for
        /// their own messages.
        /// </summary>
        protected readonly RangeChecker<int> rangeChecker;

        public LengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, bool negated)
            : this(lowerBound, lowerBoundType, upperBound, upperBoundType, null, negated)
        {
        }

        /// <summary>
        /// RangeChecker checks the bounds here, so bad bounds fail at construction. The tag starts
        /// as null.
        /// </summary>
        public LengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
            rangeChecker = new RangeChecker<int>(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        /// <summary>
        /// {0} is the tag, {1} and {2} the length bounds, {3} the value.
        /// </summary>
        protected override string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.LowerBound, rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”的长度必须在 {1} 到 {2} 之间"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”的长度不能在 {1} 到 {2} 之间"; }
        }

        protected override void DoValidate(string target, string key, ValidationResults validationResults)
        {
            int length = target == null ? 0 : target.Length;
            // Example with bounds 1 to 10 inclusive, not negated: "" has length 0, IsInRange gives
            // false, which equals Negated, so a result is logged. "abc" gives true and passes.
            if (rangeChecker.IsInRange(length) == Negated)
                LogValidationResult(validationResults, GetMessage(target, key), target);
        }
    }
}
