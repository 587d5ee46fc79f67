/*
 * Number input kinds; Float is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum NumberType {
        Float,
        PositiveFloat,
        Int,
        PositiveInt
    }
}
