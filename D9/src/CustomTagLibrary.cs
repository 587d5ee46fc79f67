using Galbenia.Web.Script;
using D9.Common.Controls;

namespace D9
{
    /// <summary>
    /// Adds the D9 controls to the Galbenia.UI tag library; Register is called from Application_Start.
    /// </summary>
    public class CustomTagLibrary : TagLibrary
    {
        public CustomTagLibrary()
        {
            RegisterTag(typeof(DelayTreeView));
            RegisterTag(typeof(D9PrintButton));
            RegisterTag(typeof(D9ReportAction));
        }
        public static void Register()
        {
            Platform.GetTagLibrary("Galbenia.UI").Merge(new CustomTagLibrary());
        }
    }
}
