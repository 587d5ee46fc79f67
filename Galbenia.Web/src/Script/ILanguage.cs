/*
 * Contract that returns a script URL for a given CultureInfo.
 */
namespace Galbenia.Web.Script {
	public interface ILanguage {
        string GetScriptUrl(System.Globalization.CultureInfo info);
	}
}
