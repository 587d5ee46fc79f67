/*
 * Validates comparable values against a RangeChecker<T>. Null targets are skipped, other targets
 * are converted to the bounds' runtime type when needed, and a result is logged when the in-range
 * test equals Negated.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 范围验证器：值在范围内（取反时在范围外）为通过。null 不检查。
    /// </summary>
    public abstract class RangeValidator<T> : ValueValidator<T> where T : IComparable
    {
        protected readonly RangeChecker<T> rangeChecker;

        protected RangeValidator(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
            rangeChecker = new RangeChecker<T>(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        protected override void DoValidate(T target, string key, ValidationResults validationResults)
        {
            // Null passes without a result, unlike LengthValidator, which counts null as length 0.
            if (target == null)
                return;
            T value = ConvertTarget(target);
            // The message shows the original target, not the converted value.
            if (rangeChecker.IsInRange(value) == Negated)
                LogValidationResult(validationResults, GetMessage(target, key), target);
        }

        /// <summary>
        /// {0} is the tag, {1} and {2} the bounds, {3} the value.
        /// </summary>
        protected override string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.LowerBound, rangeChecker.UpperBound, target);
        }

        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "“{0}”必须在“{1}”和“{2}”之间"; }
        }

        protected override string DefaultNegatedMessageTemplate
        {
            get { return "“{0}”不能在“{1}”和“{2}”之间"; }
        }

        /// <summary>
        /// A target of another type than the bounds (e.g. an int against decimal bounds) is
        /// converted to the bound's type before comparing.
        /// </summary>
        private T ConvertTarget(T target)
        {
            // The type comes from the lower bound, or from the upper bound when the lower one is
            // ignored.
            object bound = rangeChecker.LowerBoundType != RangeBoundaryType.Ignore ? (object)rangeChecker.LowerBound : rangeChecker.UpperBound;
            // There is no conversion when there is no bound, when the types already match, or when
            // the target is not IConvertible.
            if (bound == null || bound.GetType() == target.GetType() || !(target is IConvertible))
                return target;
            // Example with T = IComparable, bounds 1m to 10m and target int 5: ChangeType gives
            // 5m, which then compares with the decimal bounds.
            return (T)Convert.ChangeType(target, bound.GetType(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
