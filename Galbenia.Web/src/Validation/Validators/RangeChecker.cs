/*
 * Tests a value against optional lower and upper bounds, each inclusive, exclusive or ignored. The
 * constructor requires that used bounds are non-null and in order.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 判断值是否落在上下界之间；Ignore 的边界不检查。
    /// </summary>
    public sealed class RangeChecker<T> where T : IComparable
    {
        private readonly T lowerBound;
        private readonly RangeBoundaryType lowerBoundType;
        private readonly T upperBound;
        private readonly RangeBoundaryType upperBoundType;

        public RangeChecker(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType)
        {
            if (lowerBoundType != RangeBoundaryType.Ignore && lowerBound == null)
                throw new ArgumentNullException("lowerBound");
            if (upperBoundType != RangeBoundaryType.Ignore && upperBound == null)
                throw new ArgumentNullException("upperBound");
            // Equal bounds are allowed: 5 to 5 inclusive passes only 5, while an exclusive side
            // makes nothing pass.
            if (lowerBoundType != RangeBoundaryType.Ignore && upperBoundType != RangeBoundaryType.Ignore && lowerBound.CompareTo(upperBound) > 0)
                throw new ArgumentException("下界不能大于上界", "upperBound");
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        /// <summary>
        /// An ignored bound keeps whatever value was passed, including null or default.
        /// </summary>
        public T LowerBound { get { return lowerBound; } }
        public RangeBoundaryType LowerBoundType { get { return lowerBoundType; } }
        public T UpperBound { get { return upperBound; } }
        public RangeBoundaryType UpperBoundType { get { return upperBoundType; } }

        public bool IsInRange(T target)
        {
            if (lowerBoundType != RangeBoundaryType.Ignore)
            {
                // CompareTo is called on the bound, so a positive result means the bound is above
                // the target. For example, lower 1 exclusive rejects 1 (c = 0) but accepts 2.
                int c = lowerBound.CompareTo(target);
                if (c > 0 || (c == 0 && lowerBoundType == RangeBoundaryType.Exclusive))
                    return false;
            }
            if (upperBoundType != RangeBoundaryType.Ignore)
            {
                int c = upperBound.CompareTo(target);
                // Upper 10 inclusive accepts 10 (c = 0) and rejects 11 (c < 0).
                if (c < 0 || (c == 0 && upperBoundType == RangeBoundaryType.Exclusive))
                    return false;
            }
            return true;
        }
    }
}
