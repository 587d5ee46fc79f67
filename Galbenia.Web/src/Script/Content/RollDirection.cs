/*
 * Four roll directions; Up is the zero value held by unset fields.
 */
namespace Galbenia.Web.Script.Content {
    public enum RollDirection {
        Up, Down, Left, Right
    }
}
