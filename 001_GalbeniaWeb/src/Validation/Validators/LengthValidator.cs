namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// 字符串长度验证器：长度在范围内（取反时在范围外）为通过。null 按长度 0 计。
    /// </summary>
    public abstract class LengthValidator : ValueValidator<string>
    {
        protected readonly RangeChecker<int> rangeChecker;

        protected LengthValidator(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
            rangeChecker = new RangeChecker<int>(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        protected override void DoValidate(string target, string key, ValidationResults validationResults)
        {
            int length = target == null ? 0 : target.Length;
            if (rangeChecker.IsInRange(length) == Negated)
                LogValidationResult(validationResults, GetMessage(target, key), target);
        }
    }
}
