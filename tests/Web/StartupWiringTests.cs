using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.Web
{
    public class StartupWiringTests
    {
        [Fact]
        public void CustomTagsJoinTheUiTagLibraryWithoutDroppingTheFrameworkTags()
        {
            CustomTagLibrary.Register();

            TagLibrary ui = Platform.GetTagLibrary("Galbenia.UI");
            Assert.NotNull(ui.CreateTagScript("DelayTreeView"));
            Assert.NotNull(ui.CreateTagScript("D9PrintButton"));
            Assert.NotNull(ui.CreateTagScript("D9ReportAction"));
            Assert.NotNull(ui.CreateTagScript("Button"));
        }
    }
}
