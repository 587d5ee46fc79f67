/*
 * Contract exposing only a panel's ClientID string.
 */
namespace Galbenia.Web.Script {
    public interface IUpdatePanel {
        string ClientID {
            get;
        }
	}
}
