/*
 * Attribute form of a length rule. It stores a lower and an upper bound with their boundary types
 * and passes them, together with the inherited Negated flag, to a new LengthValidator when
 * DoCreateValidator is called.
 */
using System;
using Galbenia.Configuration;
using Galbenia.Web.Script;

namespace Galbenia.Web.Validation.Validators
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class LengthAttribute : ValueValidatorAttribute
    {
        private int lowerBound;

        private RangeBoundaryType lowerBoundType;

        private int upperBound;

        private RangeBoundaryType upperBoundType;

        /// <summary>
        /// Upper bound only. For example, Length(10) passes lower 0 marked Ignore and upper 10
        /// marked Inclusive.
        /// </summary>
        public LengthAttribute(int upperBound) : this(0, RangeBoundaryType.Ignore, upperBound, RangeBoundaryType.Inclusive)
        { }

        /// <summary>
        /// Both bounds inclusive. For example, Length(2, 5) passes 2 Inclusive and 5 Inclusive.
        /// </summary>
        public LengthAttribute(int lowerBound, int upperBound) : this(lowerBound, RangeBoundaryType.Inclusive, upperBound, RangeBoundaryType.Inclusive)
        { }

        public LengthAttribute(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType)
        {
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        // 这个Attribute对应的Validator类型，具体的子类根据需要重写。
        protected override Validator DoCreateValidator(Type targetType)
        {
            return new LengthValidator(lowerBound, lowerBoundType, this.upperBound, this.upperBoundType, this.Negated);
        }
    }
}
