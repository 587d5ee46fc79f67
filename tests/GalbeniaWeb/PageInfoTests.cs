using System;
using Galbenia.Web.Script;
using Xunit;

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
    }
}
