/*
 * Contract that looks up a HelpInfo by its help ID string.
 */
namespace Galbenia.Web.Script {
	public interface IHelpManager {
        HelpInfo GetHelpInfo(string helpID);
	}
}
