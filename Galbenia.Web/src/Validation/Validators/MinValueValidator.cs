/*
 * Validates that a value is not below a lower bound. It passes a null upper bound marked Ignore to
 * RangeValidator, so only the lower bound is checked. The constructors fill in defaults, in order:
 * an inclusive bound, not negated, and a null message template. The default messages say "must be
 * greater than", adding "or equal" for an inclusive bound, or "cannot be greater than" when
 * negated.
 */
using System;
using Galbenia;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 验证目标要大于指定参数
    /// </summary>
    public class MinValueValidator : RangeValidator
    {
        /// <summary>
        /// 初始化类型为<see cref="MinValueValidator"/>的新实例
        /// </summary>
        /// <param name="lowerBound">用于验证的最小值(可以为<see langword="null"/>)</param>
        public MinValueValidator(IComparable lowerBound)
            : this(lowerBound, RangeBoundaryType.Inclusive)
        { }

        /// <summary>
        /// 初始化类型为<see cref="MinValueValidator"/>的新实例
        /// </summary>
        /// <param name="lowerBound">用于验证的最小值</param>
        /// <param name="lowerBoundType"><paramref name="lowerBound"/>是否是验证的一部分</param>
        public MinValueValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType)
            : this(lowerBound, lowerBoundType, false)
        { }

        /// <summary>
        /// 初始化类型为<see cref="MinValueValidator"/>的新实例
        /// </summary>
        /// <param name="lowerBound">用于验证的最小值</param>
        /// <param name="lowerBoundType"><paramref name="lowerBound"/>是否是验证的一部分</param>
        /// <param name="negated">是否取反</param>
        public MinValueValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, bool negated)
            : this(lowerBound, lowerBoundType, null, negated)
        { }

        /// <summary>
        /// 初始化类型为<see cref="MinValueValidator"/>
        /// </summary>
        /// <param name="lowerBound">用于验证的最小值</param>
        /// <param name="lowerBoundType"><paramref name="lowerBound"/>是否是验证的一部分</param>
        /// <param name="messageTemplate">如果验证错误时，使用的模板</param>
        /// <param name="negated">为<see langword="true"/>时 验证结果取反</param>
        public MinValueValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, string messageTemplate, bool negated)
            : base(lowerBound, lowerBoundType, null, RangeBoundaryType.Ignore, messageTemplate, negated)
        { }

        /// <summary>
        /// Format arguments are {0} the text from GetTag(key), {1} the lower bound, {2} the bound
        /// type and {3} the validated value. The default templates use only {0} and {1}.
        /// </summary>
        protected override string GetMessage(object target, string key)
        {
            string s = GetTag(key);
            return string.Format(MessageTemplate, s, rangeChecker.LowerBound, rangeChecker.LowerBoundType, target);
        }

        private string GetLowerBoundTypeString()
        {
            // Adds "等于" only for an inclusive bound. For example, tag "Age" with an inclusive
            // bound of 18 reads "“Age”必须大于等于“18”", and an exclusive bound drops "等于".
            return rangeChecker.LowerBoundType == RangeBoundaryType.Inclusive ? "等于" : "";
        }

        /// <summary>
        /// 未取反时的消息模板
        /// </summary>
        protected override string DefaultNonNegatedMessageTemplate
        {
            get
            {
                return "“{0}”必须大于" + GetLowerBoundTypeString() + "“{1}”";
            }
        }

        /// <summary>
        /// 取反时的消息模板
        /// </summary>
        protected override string DefaultNegatedMessageTemplate
        {
            get
            {
                // The negated form, for example "“Age”不能大于等于“18”" for an inclusive bound of 18.
                return "“{0}”不能大于" + GetLowerBoundTypeString() + "“{1}”";
            }
        }
    }
}
