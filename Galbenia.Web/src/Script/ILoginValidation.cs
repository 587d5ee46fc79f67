/*
 * Checks login from an HttpContext, given whether login is required and whether the request is
 * asynchronous.
 */
using System.Web;

namespace Galbenia.Web.Script {
    public interface ILoginValidation {
        BusinessLoginInfo CheckHasLogin(HttpContext context, bool needLogin, bool isAsyncRequest);
    }
}
