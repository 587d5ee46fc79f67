namespace Galbenia.Web.Validation.Validators
{
	using System;

    /// <summary>
    /// Represents a <see cref="Validator"/> which performs a range check for given upper and lower bounds.
    /// </summary>
    public class RangeValidator : RangeValidator<IComparable>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with a specified 
        /// upper bound which is inclusive.
        /// </summary>
        /// <param name="upperBound">
        /// The upper bound of the range.
        /// </param>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        public RangeValidator(IComparable upperBound)
            : this(null, RangeBoundaryType.Ignore, upperBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with specified 
        /// lower and upper bounds which are inclusive.
        /// </summary>
        /// <param name="lowerBound">
        /// The lower bound of the range.
        /// </param>
        /// <param name="upperBound">
        /// The upper bound of the range.
        /// </param>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        public RangeValidator(IComparable lowerBound, IComparable upperBound)
            : this(lowerBound, RangeBoundaryType.Inclusive, upperBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with specified 
        /// bounds and boundary behaviours
        /// </summary>
        /// <param name="lowerBound">
        /// The lower bound of the range.
        /// </param>
        /// <param name="lowerBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range bottom.
        /// </param>
        /// <param name="upperBound">
        /// The upper bound of the range.
        /// </param>
        /// <param name="upperBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range top.
        /// </param>
        /// <seealso cref="RangeBoundaryType.Ignore"/>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        /// <seealso cref="RangeBoundaryType.Exclusive"/>
        public RangeValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType)
            : this(lowerBound, lowerBoundType, upperBound, upperBoundType, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with specified 
        /// bounds, boundary behaviours, and polarity of the validation check.
        /// </summary>
        /// <param name="lowerBound">
        /// The lower bound of the range.
        /// </param>
        /// <param name="lowerBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range bottom.
        /// </param>
        /// <param name="upperBound">
        /// The upper bound of the range.
        /// </param>
        /// <param name="upperBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range top.
        /// </param>
        /// <param name="negated">
        /// <para>Indicates whether the Validator tests for positive or negative range inclusion.</para>
        /// <para><see langword="false"/> indicates that the value being validated will be tested for inclusion within the defined range;
        /// <see langword="true"/> indicates that the value being validated will be tested for <b>non-inclusion</b> within the defined range.</para>
        /// </param>
        /// <seealso cref="RangeBoundaryType.Ignore"/>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        /// <seealso cref="RangeBoundaryType.Exclusive"/>
        public RangeValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType, bool negated)
            : this(lowerBound, lowerBoundType, upperBound, upperBoundType, null, negated)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with specified
        /// bounds, boundary behaviours and message template.
        /// </summary>
        /// <param name="lowerBound">
        /// The lower bound of the range.
        /// </param>
        /// <param name="lowerBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range bottom.
        /// </param>
        /// <param name="upperBound">
        /// The upper bound of the range.
        /// </param>
        /// <param name="upperBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range top.
        /// </param>
        /// <param name="messageTemplate">
        /// The message template to use when logging results.
        /// </param>
        /// <seealso cref="RangeBoundaryType.Ignore"/>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        /// <seealso cref="RangeBoundaryType.Exclusive"/>
        public RangeValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType, string messageTemplate)
            : this(lowerBound, lowerBoundType, upperBound, upperBoundType, messageTemplate, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator"/> class with specified 
        /// bounds, boundary behaviours, message template, and polarity of the validation check.
        /// </summary>
        /// <param name="lowerBound">
        /// The lower bound of the range.
        /// </param>
        /// <param name="lowerBoundType">
        /// The <see cref="RangeBoundaryType"/> applicable to the range bottom.
        /// </param>
        /// <param name="upperBound">
        /// The upper bound of the range.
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
        /// <seealso cref="RangeBoundaryType.Ignore"/>
        /// <seealso cref="RangeBoundaryType.Inclusive"/>
        /// <seealso cref="RangeBoundaryType.Exclusive"/>
        public RangeValidator(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(lowerBound, lowerBoundType, upperBound, upperBoundType, messageTemplate, negated)
        {
        }
    }
}
