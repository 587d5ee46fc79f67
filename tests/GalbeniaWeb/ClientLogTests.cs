using Galbenia.Web.Common;
using Galbenia.Web.Extensions.Logging;
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    // What the log writer keeps of a client's request: its browser label and its timing record.
    public class ClientLogTests
    {
        [Fact]
        public void ParseBrowser_LabelsAnAgentThatEndsRightAfterItsClrVersion()
        {
            Assert.Equal("IE8.0|WinXP|.NET2", UserAgent.ParseBrowser("Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1; .NET CLR 1.1; .NET CLR 2"));
        }

        [Fact]
        public void ClientSpeed_IsTakenWithoutARequestContext()
        {
            var data = new HashObject();
            data["loadElapsed"] = 1200;
            data["networkElapsed"] = 800;

            ((Galbenia.Web.Script.IClientSpeedLogger)new ClientSpeedLogger()).LogClientSpeed(data);
        }
    }
}
