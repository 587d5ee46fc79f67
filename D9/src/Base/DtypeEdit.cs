/*
 * Page without a login attribute whose Initialize runs only the base setup.
 */
using Galbenia.Web.Script;
namespace D9.Base {
    public class DtypeEdit : Page {

        public override void Initialize() {
            base.Initialize();
        }
    }
}
