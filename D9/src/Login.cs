using Galbenia.Web.Script;

namespace D9
{
    /// <summary>
    /// The login page at the site root (~/Login.gspx, the page that Application_Start registers as
    /// the login page): the skin's login page (Skin3/Login) served under the root address, and the
    /// base of the phone login page (MLogin).
    /// </summary>
    [NoNeedLogin]
    public class Login : Skin3.Login
    {
    }
}
