/*
 * Collects validation failures and describes each one. ValidationResults wraps a list that only
 * grows through AddResult, and it counts as valid only while empty, so every added result is a
 * failure. ToString lists the messages one per line. Each ValidationResult is fixed at
 * construction and holds a message, the offending value, a tag, the validator that produced it and
 * any nested results.
 */
using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 验证结果集
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private List<ValidationResult> validationResults;
        /// <summary>
        /// ctor
        /// </summary>
        public ValidationResults()
        {
            validationResults = new List<ValidationResult>();
        }

        /// <summary>
        /// 添加结果项
        /// </summary>
        public void AddResult(ValidationResult validationResult)
        {
            validationResults.Add(validationResult);
        }

        /// <summary>
        /// 结果项数量
        /// </summary>
        public int Count
        {
            get
            {
                return validationResults.Count;
            }
        }

        /// <summary>
        /// 是否全部验证通过
        /// </summary>
        public bool IsValid
        {
            get
            {
                // An empty set is valid; a single result of any kind makes IsValid false.
                return Count == 0;
            }
        }

        /// <summary>
        /// 取消息列表
        /// </summary>
        public override string ToString()
        {
            // Each message is followed by a line break, so results "A" and "B" give A, newline, B,
            // newline; no results give an empty string.
            StringBuilder sb = new StringBuilder();
            // foreach over this goes through the explicit generic GetEnumerator below, which hands
            // out the inner list's enumerator, so adding a result during the loop makes that
            // enumerator throw.
            foreach (ValidationResult item in this) {
                sb.AppendLine(item.Message);
            }
            return sb.ToString();
        }

        IEnumerator<ValidationResult> IEnumerable<ValidationResult>.GetEnumerator()
        {
            return validationResults.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return validationResults.GetEnumerator();
        }
    }

    /// <summary>
    /// 表示验证结果
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// One shared empty array stands for no nested results, so the four-argument constructor
        /// gives a non-null, empty NestedValidationResults.
        /// </summary>
        private static readonly IEnumerable<ValidationResult> NoNestedValidationResults = new ValidationResult[0];
        private string message;
        private string tag;
        private object target;
        private Validator validator;
        private IEnumerable<ValidationResult> nestedValidationResults;

        /// <summary>
        /// ctor
        /// </summary>
        public ValidationResult(string message, object target, string tag, Validator validator)
            : this(message, target, tag, validator, NoNestedValidationResults)
        { }

        /// <summary>
        /// ctor
        /// </summary>
        public ValidationResult(string message, object target, string tag, Validator validator, IEnumerable<ValidationResult> nestedValidationResults)
        {
            this.message = message;
            this.target = target;
            this.tag = tag;
            this.validator = validator;
            // The five-argument constructor stores nestedValidationResults as given, including
            // null.
            this.nestedValidationResults = nestedValidationResults;
        }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// 标记
        /// </summary>
        public string Tag
        {
            get
            {
                return this.tag;
            }
        }

        /// <summary>
        /// 出错的值
        /// </summary>
        public object Target
        {
            get
            {
                return this.target;
            }
        }

        /// <summary>
        /// 执行验证的验证器
        /// </summary>
        public Validator Validator
        {
            get
            {
                return this.validator;
            }
        }

        /// <summary>
        /// 嵌套结果
        /// </summary>
        public IEnumerable<ValidationResult> NestedValidationResults
        {
            get
            {
                return this.nestedValidationResults;
            }
        }
    }
}
