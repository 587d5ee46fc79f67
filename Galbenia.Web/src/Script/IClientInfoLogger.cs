/*
 * Internal contract that logs client information passed in as a HashObject.
 */
namespace Galbenia.Web.Script {
	internal interface IClientInfoLogger {
        void LogClientInfo(HashObject data);
	}
}
