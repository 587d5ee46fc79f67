/*
 * Holds a string key together with a Fleck WebSocket connection as one object.
 */
using Fleck;
using System.Web;
using D9.Model;
using D9.Common;
using Galbenia.Web.Script;
using System.Web.Script.Serialization;
using StructureMap;
using System.Collections.Concurrent;
using D9.ApiUtils.Utils;

namespace D9.BLL.Login
{
    public class SocketCacheModel
    {
        public string Key { get; set; }
        public IWebSocketConnection Socket { get; set; }
    }
}
