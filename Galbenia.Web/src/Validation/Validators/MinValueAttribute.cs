/*
 * Records a lower bound and a boundary type, checked when the attribute is constructed, and turns
 * them into a server validator and a client script description. Every public constructor passes
 * through the private IComparable constructor, and the one without a boundary type uses Inclusive.
 * The overload with a Type and a string converts the text through RangeAttribute.ConvertBound
 * before the check, naming "lowerBound" as the argument.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 最小值校验器校验Attribute，用于校验一个值是否满足约束 {lowerBound} &lt;= 该值。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class MinValueAttribute : ValueValidatorAttribute
    {
        private IComparable lowerBound;
        private RangeBoundaryType lowerBoundType;

        /// <summary>
        /// 初始化MinValueAttribute实例。
        /// </summary>
        /// <param name="lowerBound">最小值。</param>
        public MinValueAttribute(object lowerBound)
            : this((IComparable)lowerBound)
        { }

        /// <summary>
        /// 初始化MinValueAttribute实例。
        /// </summary>
        /// <param name="lowerBound">最小值。</param>
        /// <param name="lowerBoundType">最小值的边界类型。</param>
        public MinValueAttribute(object lowerBound, RangeBoundaryType lowerBoundType)
            : this((IComparable)lowerBound, lowerBoundType)
        { }

        /// <summary>
        /// 初始化MinValueAttribute实例。
        /// </summary>
        /// <param name="boundType">最小值的类型。</param>
        /// <param name="lowerBound">最小值。</param>
        /// <param name="lowerBoundType">最小值的边界类型。</param>
        public MinValueAttribute(Type boundType, string lowerBound, RangeBoundaryType lowerBoundType)
            : this(RangeAttribute.ConvertBound(boundType, lowerBound, "lowerBound"), lowerBoundType)
        { }

        private MinValueAttribute(IComparable lowerBound)
            : this(lowerBound, RangeBoundaryType.Inclusive)
        { }

        private MinValueAttribute(IComparable lowerBound, RangeBoundaryType lowerBoundType)
        {
            // The upper side is passed as null with Ignore, so only the lower bound and its type
            // are checked.
            ValidatorArgumentsValidatorHelper.ValidateRangeValidator(lowerBound, lowerBoundType, null, RangeBoundaryType.Ignore);

            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
        }

        /// <summary>
        /// 使用当前的校验器创建校验器。
        /// </summary>
        /// <param name="targetType">要校验的值的类型。</param>
        /// <returns>新创建的校验器。</returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            // The Negated flag from the attribute is passed on, so the validator can invert the
            // result.
            return new MinValueValidator(this.lowerBound, this.lowerBoundType, this.Negated);
        }

        internal IComparable LowerBound
        {
            get { return this.lowerBound; }
        }

        internal RangeBoundaryType LowerBoundType
        {
            get { return this.lowerBoundType; }
        }

		/// <summary>
		/// 当在子类重写时，返回客户端对应的校验器类型。
		/// </summary>
		/// <returns>校验器类型。</returns>
		protected override string GetScriptTypeName()
		{
			return "MinValueValidator";
		}

		/// <summary>
		/// 当在子类重写时，初始化校验器。
		/// </summary>
		protected override void InitScript()
		{
			AddScriptProperty("lowerBound", lowerBound);
			// Ignore is passed as the default value for the lowerBoundType script property.
			AddScriptProperty("lowerBoundType", lowerBoundType, RangeBoundaryType.Ignore);
		}
    }
}
