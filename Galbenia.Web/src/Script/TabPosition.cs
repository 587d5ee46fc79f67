/*
 * Four tab positions; Top is the zero value.
 */
namespace Galbenia.Web.Script {
    public enum TabPosition {
        Top, Bottom,
        Right, Left
    }
}
