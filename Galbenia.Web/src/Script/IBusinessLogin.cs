/*
 * Contract that builds a BusinessLoginInfo from the current HttpContext.
 */
using System.Web;

namespace Galbenia.Web.Script {
    public interface IBusinessLogin {
        BusinessLoginInfo GetLoginInfo(HttpContext context);
    }
}
