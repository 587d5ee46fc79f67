/*
 * Contract for a control that reports a hint owner ID string and accepts a hint ID.
 */
namespace Galbenia.Web.Script.Content {
	public interface IFloatHintControl {
        string GetHintOwnerID();
        void SetHintID(string value);
	}
}
