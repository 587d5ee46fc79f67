// Stands in for Fleck.IWebSocketConnection of the Fleck websocket server: an open connection to a
// browser.
using System.Threading.Tasks;

namespace Fleck
{
    public interface IWebSocketConnection
    {
        /// <summary>
        /// Sends a text message to the browser.
        /// </summary>
        Task Send(string message);
    }
}
