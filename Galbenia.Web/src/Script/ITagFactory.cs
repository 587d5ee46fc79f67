/*
 * Factory that creates an ITag from a tag name and its XmlAttributes.
 */
namespace Galbenia.Web.Script {
    public interface ITagFactory {
        ITag CreateTag(string name, XmlAttributes attributes);
    }
}
