using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Galbenia.Web.Validation.Validators
{
	/// <summary>
	/// 不能为空的验证器
	/// </summary>
	public class NotEmptyValidator : ValueValidator
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public NotEmptyValidator()
			: this(false)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="negated">是否取相反的结果</param>
		public NotEmptyValidator(bool negated)
			: this(negated, null)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="messageTemplate">消息模板</param>
		public NotEmptyValidator(string messageTemplate)
			: this(false, messageTemplate)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="negated">是否取相反的结果</param>
		/// <param name="messageTemplate">消息模板</param>
		public NotEmptyValidator(bool negated, string messageTemplate)
			: base(messageTemplate, null, negated)
		{
		}

		/// <summary>
		/// 实际验证
		/// </summary>
		/// <param name="target">要待验证的目标</param>
		/// <returns>验证后的结果信息</returns>
		protected internal override void DoValidate(object target, string key, ValidationResults validationResults)
		{
			bool isEmpty = null == target;
			if (!isEmpty)
			{
				if (target is string)
				{
					// Whitespace-only strings count as empty; for example, "  " fails the check.
					isEmpty = ((string)target).Trim().Length == 0;
				}
				else if (target is ICollection)
				{
					// Any other non-null value that is not a collection is never empty.
					isEmpty = ((ICollection)target).Count == 0;
				}
			}

			// A result is logged when emptiness equals !Negated. Normally an empty value fails;
			// when Negated, a non-empty value fails.
			if (isEmpty == !Negated)
				LogValidationResult(validationResults, GetMessage(target, key), target);
		}

		/// <summary>
		/// 默认的非Negated状态的消息模板
		/// </summary>
		protected override string DefaultNonNegatedMessageTemplate
		{
			get { return "“{0}”不能为空"; }
		}

		/// <summary>
		/// 默认的Negated状态的消息模板
		/// </summary>
		protected override string DefaultNegatedMessageTemplate
		{
			get { return "“{0}”必须为空"; }
		}
	}
}
