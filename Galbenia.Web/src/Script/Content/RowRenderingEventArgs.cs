/*
 * Declares the void handler delegate that takes a sender and RowRenderingEventArgs.
 */
namespace Galbenia.Web.Script.Content {
    public delegate void RowRenderingEventHandler(object sender, RowRenderingEventArgs e);
}
