/*
 * Enumerates three report modes; Default is listed first, so it is the zero value.
 */
namespace Galbenia.Web.Script.Actions {
    public enum ReportMode {
        Default, CurrentPage, FullData
    }
}
