/*
 * Typed validator base. The public Validate overloads take a T. The object-typed DoValidate
 * override checks the runtime type before forwarding to the typed DoValidate, so a value of the
 * wrong type becomes a logged validation result rather than an exception.
 */
using System;

namespace Galbenia.Web.Validation
{
    public abstract class Validator<T> : Validator
    {
        /// <summary>
        /// 验证类型为 <typeparamref name="T"/> 的目标。
        /// </summary>
        /// <param name="target">目标对象。</param>
        /// <param name="key">项名。</param>
        /// <param name="validationResults">验证结果集合。</param>
        protected abstract void DoValidate(T target, string key, ValidationResults validationResults);

        protected Validator(string messageTemplate, string tag)
            : base(messageTemplate, tag) {
        }

        /// <summary>
        /// 验证类型为 <typeparamref name="T"/> 的目标。
        /// </summary>
        /// <param name="target">目标对象。</param>
        /// <returns>验证结果集合。</returns>
        public ValidationResults Validate(T target)
        {
            // Creates fresh results and uses a null key, for validating a single value on its own.
            ValidationResults validationResults = new ValidationResults();
            Validate(target, null, validationResults);
            return validationResults;
        }

        /// <summary>
        /// 验证类型为 <typeparamref name="T"/> 的目标。
        /// </summary>
        /// <param name="target">目标对象。</param>
        /// <param name="key">项名。</param>
        /// <param name="validationResults">验证结果集合。</param>
        public void Validate(T target, string key, ValidationResults validationResults)
        {
            if (null == validationResults) throw new ArgumentNullException("validationResults");
            DoValidate(target, key, validationResults);
        }

        protected internal override void DoValidate(object target, string key, ValidationResults validationResults)
        {
            // Null passes the type check and is forwarded. A non-null value of another type is
            // recorded as a result naming both types, for example expected System.String but got
            // System.Int32.
            if (target != null && !(target is T))
            {
                string msg = string.Format("Value to validate is not of the expected type: expected {0} but got {1} instead.", typeof(T).FullName, target.GetType().FullName);
                LogValidationResult(validationResults, msg, target);
            }
            else DoValidate((T)target, key, validationResults);
        }
    }
}
