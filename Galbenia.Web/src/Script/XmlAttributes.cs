/*
 * Named NameValueCollection for XML attributes, allowing several values per name.
 */
using System.Collections.Specialized;

namespace Galbenia.Web.Script
{
    public class XmlAttributes : NameValueCollection
    {
    }
}
