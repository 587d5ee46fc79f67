/*
 * Internal contract that logs client speed data passed in as a HashObject.
 */
namespace Galbenia.Web.Script {
	internal interface IClientSpeedLogger {
        void LogClientSpeed(HashObject data);
	}
}
