/*
 * Three time edit kinds; Normal is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum TimeEditKind {
        Normal, HourAndMinute, Hour
    }
}
