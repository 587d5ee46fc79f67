/*
 * Delegate type for void handlers that take a sender and FormatTextEventArgs.
 */
namespace Galbenia.Web.Script.Content {
    public delegate void FormatTextEventHandler(object sender, FormatTextEventArgs e);
}
