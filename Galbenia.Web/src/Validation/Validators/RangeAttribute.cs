/*
 * Holds range bounds declared on a member and creates the server validator and the client script
 * settings from them. Bounds come either as objects cast to IComparable, both inclusive, or as
 * text converted to a given type. Both paths end in the private constructor, which validates the
 * arguments before storing them.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 范围校验器校验Attribute，用于校验一个值是否满足约束 {lowerBound} &lt;= 该值 &lt;= {upperBound}。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class RangeAttribute : ValueValidatorAttribute
    {
        private readonly IComparable lowerBound;
        private readonly RangeBoundaryType lowerBoundType;
        private readonly IComparable upperBound;
        private readonly RangeBoundaryType upperBoundType;

        /// <summary>
        /// A bound that is not IComparable fails at the cast with InvalidCastException, before
        /// validation runs.
        /// </summary>
        public RangeAttribute(object lowerBound, object upperBound)
            : this((IComparable)lowerBound, RangeBoundaryType.Inclusive, (IComparable)upperBound, RangeBoundaryType.Inclusive)
        { }

        /// <param name="boundType">边界值的类型，例如 typeof(decimal) 或 typeof(DateTime)。</param>
        public RangeAttribute(Type boundType, string lowerBound, RangeBoundaryType lowerBoundType, string upperBound, RangeBoundaryType upperBoundType)
            : this(ConvertBound(boundType, lowerBound, "lowerBound"), lowerBoundType, ConvertBound(boundType, upperBound, "upperBound"), upperBoundType)
        { }

        private RangeAttribute(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType)
        {
            ValidatorArgumentsValidatorHelper.ValidateRangeValidator(lowerBound, lowerBoundType, upperBound, upperBoundType);
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        /// <summary>
        /// Converts a bound given as text in an attribute to boundType with the invariant
        /// culture, e.g. (typeof(decimal), "0.5") gives 0.5m. Null text gives null.
        /// </summary>
        internal static IComparable ConvertBound(Type boundType, string bound, string paramName)
        {
            // The type is checked before the null test. A null bound returns null before the
            // IComparable check, so an ignored bound can be given as null text.
            if (boundType == null)
                throw new ArgumentNullException("boundType");
            if (bound == null)
                return null;
            if (!typeof(IComparable).IsAssignableFrom(boundType))
                throw new ArgumentException(string.Format("边界类型 {0} 不可比较", boundType.FullName), paramName);
            try
            {
                // The type's TypeDescriptor converter parses with the invariant culture, so "0.5"
                // means one half under any current culture. Any parse failure becomes an
                // ArgumentException naming the bound parameter, with the original exception as its
                // inner exception.
                return (IComparable)TypeDescriptor.GetConverter(boundType).ConvertFromString(null, CultureInfo.InvariantCulture, bound);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format("边界值“{0}”不能转换为 {1}", bound, boundType.Name), paramName, ex);
            }
        }

        protected override Validator DoCreateValidator(Type targetType)
        {
            // The target type is not used, so every created validator shares the same bounds and
            // Negated.
            return new RangeValidator(lowerBound, lowerBoundType, upperBound, upperBoundType, Negated);
        }

        protected override string GetScriptTypeName()
        {
            return "RangeValidator";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // The same bounds go to the client RangeValidator script type.
            AddScriptProperty("lowerBound", lowerBound);
            AddScriptProperty("lowerBoundType", lowerBoundType, RangeBoundaryType.Ignore);
            AddScriptProperty("upperBound", upperBound);
            AddScriptProperty("upperBoundType", upperBoundType, RangeBoundaryType.Ignore);
        }
    }
}
