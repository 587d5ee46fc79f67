/*
 * Date and time units from Second to Year; None is the zero value.
 */
namespace Galbenia.Web.Validation.Validators {
    public enum DateTimeUnit {
        None, 
        Second, 
        Minute, 
        Hour, 
        Day, 
        Month,
        Year
	}
}
