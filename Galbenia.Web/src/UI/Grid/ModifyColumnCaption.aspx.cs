/*
 * Page whose initialisation only runs its base class's.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Grid
{
	/// <summary>
	/// ModifyColumnCaption 的摘要说明
	/// </summary>
	public class ModifyColumnCaption : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
