/*
 * Builds a Stream from an XmlTextReader and says whether a named controller needs caching.
 */
using System.IO;
using System.Xml;


namespace Galbenia.Web.Script {
    public interface IDynamicGspxConfig {
        Stream Build(XmlTextReader reader);
        bool NeedCache(string controllerName);
    }
}
