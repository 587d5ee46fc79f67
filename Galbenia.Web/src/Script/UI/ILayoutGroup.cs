/*
 * Layout group contract that adds an IWebControl item under a label.
 */
namespace Galbenia.Web.Script.UI {
    public interface ILayoutGroup {
        void AddItem(string label, IWebControl control);
	}
}
