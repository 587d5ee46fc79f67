/*
 * Saves an EditorFileInfo and returns a string result.
 */
using Galbenia.Web.Script;
using static Galbenia.Web.UI.HtmlEditor.InsertImg;

namespace Galbenia.Web.UI.HtmlEditor {
    public interface IHtmlEditorUploader {
        string SaveData(EditorFileInfo fileInfo);
    }
}
