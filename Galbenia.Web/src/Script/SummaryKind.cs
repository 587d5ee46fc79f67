/*
 * Six summary kinds; Sum is the zero value held by unset fields.
 */
namespace Galbenia.Web.Script {
    public enum SummaryKind {
        Sum, Min, Max,
        Average, Count, Text
    }
}
