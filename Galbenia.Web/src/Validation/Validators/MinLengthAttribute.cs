/*
 * Attribute form of a minimum-length rule. It keeps one lower bound and its boundary type, builds
 * a MinLengthValidator for server-side checks, and describes itself to client script under the
 * type name MinLengthValidator with the same bound.
 */
using System;
using Galbenia.Configuration;
using Galbenia.Web.Script;

namespace Galbenia.Web.Validation.Validators
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class MinLengthAttribute : ValueValidatorAttribute
    {
        private int lowerBound;

        private RangeBoundaryType lowerBoundType;

        public MinLengthAttribute(int lowerBound) :
            this(lowerBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// The bound comes in as a string. It is converted by RangeAttribute.ConvertBound for
        /// boundType and then cast to int before the main constructor runs.
        /// </summary>
        public MinLengthAttribute(Type boundType, string lowerBound, RangeBoundaryType lowerBoundType) :
            this((int)RangeAttribute.ConvertBound(boundType, lowerBound, "lowerBound"), lowerBoundType)
        {
        }

        public MinLengthAttribute(int lowerBound, RangeBoundaryType lowerBoundType)
        {
            // The arguments are checked before they are stored. The upper side is passed as 0 with
            // Ignore, so only the lower bound and its type take part.
            ValidatorArgumentsValidatorHelper.ValidateRangeValidator(lowerBound, lowerBoundType, 0, RangeBoundaryType.Ignore);
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
        }

        // 这个Attribute对应的Validator类型，具体的子类根据需要重写。
        protected override Validator DoCreateValidator(Type targetType)
        {
            // On the server this is a MinLengthValidator carrying the same bound, boundary type and
            // Negated flag.
            return new MinLengthValidator(lowerBound, lowerBoundType, this.Negated);
        }

        internal IComparable LowerBound
        {
            get
            {
                return lowerBound;
            }
        }

        internal RangeBoundaryType LowerBoundType
        {
            get
            {
                return lowerBoundType;
            }
        }

        protected override string GetScriptTypeName()
        {
            return "MinLengthValidator";
        }

        protected override void InitScript()
        {
            // lowerBound is always sent. lowerBoundType is sent with RangeBoundaryType.Ignore
            // given as its default value.
            AddScriptProperty("lowerBound", this.lowerBound);
            AddScriptProperty("lowerBoundType", this.lowerBoundType, RangeBoundaryType.Ignore);
        }
    }
}
