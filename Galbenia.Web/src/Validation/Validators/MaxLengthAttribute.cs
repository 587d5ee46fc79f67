/*
 * Declares a maximum-length check as an attribute. The constructor passes the bound to
 * ValidatorArgumentsValidatorHelper.ValidateRangeValidator with no lower bound. DoCreateValidator
 * builds a MaxLengthValidator for server-side validation. For the client, a "MaxLengthValidator"
 * script object receives upperBound and upperBoundType.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 最大长度校验器
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property |
        AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class MaxLengthAttribute : ValueValidatorAttribute
    {
        private int upperBound;
        private RangeBoundaryType upperBoundType;

        /// <summary>
        /// The bound type defaults to Inclusive.
        /// </summary>
        public MaxLengthAttribute(int upperBound)
            : this(upperBound, RangeBoundaryType.Inclusive)
        {
        }
        /// <summary>
        /// RangeAttribute.ConvertBound turns the string into a value and then unboxes it as int, so
        /// the converted value must be a boxed int or the cast throws InvalidCastException.
        /// </summary>
        public MaxLengthAttribute(Type boundType, string upperBound, RangeBoundaryType upperBoundType)
            : this((int)RangeAttribute.ConvertBound(boundType, upperBound, "upperBound"), upperBoundType)
        {
        }

        public MaxLengthAttribute(int upperBound, RangeBoundaryType upperBoundType)
        {
            ValidatorArgumentsValidatorHelper.ValidateRangeValidator(upperBound, upperBoundType, null, RangeBoundaryType.Ignore);

            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        protected override Validator DoCreateValidator(Type targetType)
        {
            // The Negated setting from the base attribute is passed on to the validator.
            return new MaxLengthValidator(upperBound, upperBoundType, Negated);
        }

        internal IComparable UpperBound
        {
            get { return upperBound; }
        }

        internal RangeBoundaryType UpperBoundType
        {
            get { return upperBoundType; }
        }

        protected override string GetScriptTypeName()
        {
            return "MaxLengthValidator";
        }
        protected override void InitScript()
        {
            AddScriptProperty("upperBound", upperBound);
            AddScriptProperty("upperBoundType", upperBoundType, RangeBoundaryType.Ignore);
        }
    }
}
