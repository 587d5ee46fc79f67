/*
 * Treats null and DBNull as empty and logs a result when emptiness matches the non-negated
 * expectation.
 */
using System;

namespace Galbenia.Web.Validation.Validators
{
	/// <summary>
	/// 非 null 验证器：null 与 DBNull 不通过（取反时只有它们通过）。
	/// </summary>
	public class NotNullValidator : ValueValidator
	{
		public NotNullValidator(bool negated)
			: base(null, null, negated)
		{
		}

		protected internal override void DoValidate(object target, string key, ValidationResults validationResults)
		{
			bool isNull = target == null || target is DBNull;
			// Not negated: null gives true == true, so it fails. Negated: a non-null value gives
			// false == false, so it fails.
			if (isNull == !Negated)
				LogValidationResult(validationResults, GetMessage(target, key), target);
		}

		protected override string DefaultNonNegatedMessageTemplate
		{
			get { return "“{0}”不能为空"; }
		}

		protected override string DefaultNegatedMessageTemplate
		{
			get { return "“{0}”必须为空"; }
		}
	}
}
