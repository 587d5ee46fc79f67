using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 校验验证器特性的参数。
    /// </summary>
    internal static class ValidatorArgumentsValidatorHelper
    {
        /// <summary>
        /// A bound that is used (not Ignore) must be given, and the lower bound may not be above
        /// the upper one.
        /// </summary>
        internal static void ValidateRangeValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType)
        {
            if (lowerBoundType != RangeBoundaryType.Ignore && lowerBound == null)
                throw new ArgumentNullException("lowerBound");
            if (upperBoundType != RangeBoundaryType.Ignore && upperBound == null)
                throw new ArgumentNullException("upperBound");
            if (lowerBoundType != RangeBoundaryType.Ignore && upperBoundType != RangeBoundaryType.Ignore && lowerBound.CompareTo(upperBound) > 0)
                throw new ArgumentException("下界不能大于上界", "lowerBound");
        }
    }
}
