using Galbenia.Web.Configuration;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    public class PanelStyleCollectionTests
    {
        /// <summary>
        /// The panel styles of the configuration, read by position: each is the PanelStyleInfo that
        /// was added there.
        /// </summary>
        [Fact]
        public void AStyleIsReadByItsPosition()
        {
            var styles = new PanelStyleCollection();
            styles.Add(new PanelStyleInfo { Name = "Default", CssClass = "panel" });
            styles.Add(new PanelStyleInfo { Name = "Box", CssClass = "box" });

            Assert.Equal("Default", styles[0].Name);
            Assert.Equal("box", styles[1].CssClass);
        }
    }
}
