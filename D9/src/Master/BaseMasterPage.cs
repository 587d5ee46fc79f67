/*
 * Provides the session gate shared by master console pages, in a plain form and a generic Page<T>
 * form with the same logic. A page that carries MasterNeedLogin, directly or inherited, and is not
 * marked NoNeedLogin is redirected to the login page when no master ID is in the session.
 */
using Galbenia.Web.Script;

namespace D9.Master
{
    [MasterNeedLogin]
    public class BaseMasterPage : Page
    {
        public BaseMasterPage()
        {}

        public override void Initialize()
        {
            if (MasterNeedLoginAttribute.CheckNeedLogin(GetType()))
            {
                // A master ID of 0 or below means nobody is signed in.
                if (D9.BLL.Master.MasterSessionManager.GetMasterID <= 0)
                {
                    Redirect(@"../Login.gspx");
                    End();                   
                }
            }

            base.Initialize();
        }

    }

    [MasterNeedLogin]
    public class BaseMasterPage<T> : Page<T> where T : new()
    {
        public BaseMasterPage()
        {}


        public override void Initialize()
        {
            if (MasterNeedLoginAttribute.CheckNeedLogin(GetType()))
            {
                if (D9.BLL.Master.MasterSessionManager.GetMasterID <= 0)
                {
                    Redirect(@"../Login.gspx");
                    End();
                }
            }

            base.Initialize();
        }
    }
}
