/*
 * Three month edit kinds; YearMonth is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum MonthEditKind {
        YearMonth, Year, MonthDay
    }
}
