/*
 * Implements IBusinessLogin; GetLoginInfo always returns null, whatever the request context.
 */
using Galbenia.Web.Script;
using System.Web;

namespace D9.BLL
{
    public class BusinessLoginValidate : IBusinessLogin
    {
        public BusinessLoginInfo GetLoginInfo(HttpContext context)
        {
            return null;
        }
    }
}
