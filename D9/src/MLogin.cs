using Galbenia.Web.Script;

namespace D9
{
    public class MLogin : Login
    {
        public override void Initialize()
        {
            // Set before base.Initialize, so the flag is already in place during the inherited
            // setup.
            isMLogin = true;
            base.Initialize();
        }
            
    }
}
