namespace Galbenia.Web.Validation.Validators
{
	using System;

	/// <summary>
	/// Represents a <see cref="Validator"/> which performs a maximum value check for
	/// a given value.
	/// </summary>
	public class MaxValueValidator : RangeValidator
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MaxValueValidator"/> class with a specified 
		/// upper bound which is inclusive.
		/// </summary>
		/// <param name="upperBound">
		/// The maximum value to compare with the value being checked.
		/// </param>
		/// <seealso cref="RangeBoundaryType.Inclusive"/>
		public MaxValueValidator(IComparable upperBound)
			: this(upperBound, RangeBoundaryType.Inclusive)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxValueValidator"/> class with specified
		/// bounds and boundary behaviours
		/// </summary>
		/// <param name="upperBound">
		/// The maximum value to compare with the value being checked.
		/// </param>
		/// <param name="upperBoundType">
		/// The <see cref="RangeBoundaryType"/> applicable to the range top.
		/// </param>
		/// <seealso cref="RangeBoundaryType.Inclusive"/>
		/// <seealso cref="RangeBoundaryType.Exclusive"/>
		public MaxValueValidator(IComparable upperBound, RangeBoundaryType upperBoundType)
			: this(upperBound, upperBoundType, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxValueValidator"/> class with specified 
		/// bounds, boundary behaviours, and polarity of the validation check.
		/// </summary>
		/// <param name="upperBound">
		/// The maximum value to compare with the value being checked.
		/// </param>
		/// <param name="upperBoundType">
		/// The <see cref="RangeBoundaryType"/> applicable to the range top.
		/// </param>
		/// <param name="negated">
		/// <para>Indicates whether the Validator tests for positive or negative range inclusion.</para>
		/// <para><see langword="false"/> indicates that the value being validated will be tested for inclusion within the defined range;
		/// <see langword="true"/> indicates that the value being validated will be tested for <b>non-inclusion</b> within the defined range.</para>
		/// </param>
		/// <seealso cref="RangeBoundaryType.Inclusive"/>
		/// <seealso cref="RangeBoundaryType.Exclusive"/>
		public MaxValueValidator(IComparable upperBound, RangeBoundaryType upperBoundType, bool negated)
			: this(upperBound, upperBoundType, null, negated)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxValueValidator"/> class with specified 
		/// bounds, boundary behaviours, message template, and polarity of the validation check.
		/// </summary>
		/// <param name="upperBound">
		/// The maximum value to compare with the value being checked.
		/// </param>
		/// <param name="upperBoundType">
		/// The <see cref="RangeBoundaryType"/> applicable to the range top.
		/// </param>
		/// <param name="messageTemplate">
		/// The message template to use when logging results.
		/// </param>
		/// <param name="negated">
		/// <para>Indicates whether the Validator tests for positive or negative range inclusion.</para>
		/// <para><see langword="false"/> indicates that the value being validated will be tested for inclusion within the defined range;
		/// <see langword="true"/> indicates that the value being validated will be tested for <b>non-inclusion</b> within the defined range.</para>
		/// </param>
		/// <seealso cref="RangeBoundaryType.Inclusive"/>
		/// <seealso cref="RangeBoundaryType.Exclusive"/>
		public MaxValueValidator(IComparable upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(upperBound, upperBoundType, null, RangeBoundaryType.Ignore, messageTemplate, negated)
        {
        }

        /// <summary>
        /// Format arguments are {0} the tag for the key, {1} the upper bound, {2} the boundary type
        /// and {3} the value being checked. The default templates use only {0} and {1}.
        /// </summary>
        protected override string GetMessage(object target, string key)
        {
            return string.Format(MessageTemplate, GetTag(key), rangeChecker.UpperBound, rangeChecker.UpperBoundType, target);
        }

        /// <summary>
        /// Yields "等于" only for an inclusive bound, turning "必须小于" into "必须小于等于". An exclusive
        /// bound yields an empty string.
        /// </summary>
        private string GetUpperBoundTypeString() {
            return rangeChecker.UpperBoundType == RangeBoundaryType.Inclusive ? "等于" : "";
        }

		/// <summary>
		/// Rebuilt on every read because it depends on the current boundary type. With an inclusive
		/// bound of 10, {1} fills in as 10 and the template reads “{0}”必须小于等于“{1}”.
		/// </summary>
		protected override string DefaultNonNegatedMessageTemplate
		{
			get { return "“{0}”必须小于"+GetUpperBoundTypeString()+"“{1}”"; }
		}

		/// <summary>
		/// Negated form of the same check. An inclusive bound gives "不能小于等于" and an exclusive one
		/// gives "不能小于".
		/// </summary>
		protected override string DefaultNegatedMessageTemplate
		{
            get { return "“{0}”不能小于"+GetUpperBoundTypeString()+"“{1}”"; }
		}
	}
}
