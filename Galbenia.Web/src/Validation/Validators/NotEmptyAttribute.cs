/*
 * Declares a not-empty check that may be applied several times to one target. It builds a
 * NotEmptyValidator that honours the Negated flag and reports NotEmptyValidator as its script type
 * name.
 */
using System;

namespace Galbenia.Web.Validation.Validators {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class NotEmptyAttribute : ValueValidatorAttribute {
        protected override Validator DoCreateValidator(Type targetType) {
            return new NotEmptyValidator(Negated);
        }

        protected override string GetScriptTypeName() {
            return "NotEmptyValidator";
        }
    }
}
