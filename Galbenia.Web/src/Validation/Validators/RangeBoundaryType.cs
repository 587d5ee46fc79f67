/*
 * Range boundary handling; Ignore is the zero value.
 */
namespace Galbenia.Web.Validation.Validators {
    public enum RangeBoundaryType {
        Ignore, Inclusive, Exclusive
	}
}
