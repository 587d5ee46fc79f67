/*
 * Adapts LoginPageInfo.CheckHasLogin to the validation interface. It returns null on success and
 * otherwise returns a not-logged-in BusinessLoginInfo carrying the error text.
 */
using System.Web;

namespace Galbenia.Web.Script
{
    internal class GalbeniaLoginChecker : ILoginValidation
    {
        #region ILoginValidation 成员

        public BusinessLoginInfo CheckHasLogin(HttpContext context, bool needLogin, bool isAsyncRequest)
        {
            string errorInfo;

            if(LoginPageInfo.CheckHasLogin(context,needLogin,out errorInfo))
                return null;
            return new BusinessLoginInfo { IsLogin = false, ErrorInfo = errorInfo };
        }

        #endregion
    }
}
