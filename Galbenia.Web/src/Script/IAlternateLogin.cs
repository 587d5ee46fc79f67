/*
 * Contract that inspects an HttpContext and returns whether the alternate login check passes.
 */
using System.Web;

namespace Galbenia.Web.Script {
	public interface IAlternateLogin {
        bool CheckAlternateLogin(HttpContext context);
	}
}
