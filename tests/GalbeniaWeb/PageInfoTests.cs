using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.GalbeniaWeb
{
    public class PageInfoTests
    {
        /// <summary>
        /// Outside ASP.NET the application's virtual path is set by hand ("/"), as the site root.
        /// </summary>
        [Fact]
        public void Init_NamesTheControllerAfterTheAssemblyAndThePagePath()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            PageInfo.RegisterPagesAssembly(typeof(PageInfoTests).Assembly);
            var info = new PageInfo();
            info.Init("Bill/Sale/SaleBill.gspx");

            Assert.Equal("D9.Tests.Bill.Sale.SaleBill", info.ControllerName);
            Assert.Equal("Bill/Sale/SaleBill.gspx", info.PageName);
            Assert.Equal("D9.Tests/D9.Tests.Bill.Sale.SaleBill", info.ControllerPath);

            // The page name always gets the .gspx extension, whatever the request used.
            var other = new PageInfo();
            other.Init("Main.aspx");
            Assert.Equal("D9.Tests.Main", other.ControllerName);
            Assert.Equal("Main.gspx", other.PageName);
        }

        /// <summary>
        /// A page asks a fresh ScriptContext's PageInfo for a resource address during its request
        /// (the login page's style sheet): the debug switch is read from the current request.
        /// </summary>
        [Fact]
        public void GetAssemblyScriptResourceUrl_OfAPageInfoNotInitialised_ReadsTheCurrentRequest()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var context = TestRequests.NewSessionContext("Login.gspx", "DebugJs=1");
            HttpContext.Current = context;
            try
            {
                string url = new ScriptContext().PageInfo.GetAssemblyScriptResourceUrl("Galbenia.Web", "js/galbenia.js", false);

                Assert.Equal("/R.axd?Galbenia.Web/js/galbenia.js", url);
                Assert.Equal(true, context.Session["__DebugJs"]);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
