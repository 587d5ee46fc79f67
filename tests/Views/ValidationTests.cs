using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using D9.Tests.Hosting;
using Newtonsoft.Json;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The rules that a page sends with it (a Required editor's NotEmpty) as the client scripts apply
    /// them: the page's own scripts, as the signed-in site serves them, run under node
    /// (ValidationPage.js) and its save button is clicked.
    /// </summary>
    public class ValidationTests
    {
        [Fact]
        public void AreaEdit_Save_SendsNothingAndNamesTheFieldWhileARequiredFieldIsEmpty()
        {
            SignedInSite site = SignedInSite.SignedIn();
            string page = site.Get("/Base/AreaEdit.gspx").Body;
            var scripts = new List<string>();
            foreach (Match script in Regex.Matches(page, "<script(?: src=\"([^\"]+)\")?[^>]*>(.*?)</script>", RegexOptions.Singleline))
            {
                scripts.Add(script.Groups[1].Success ? site.Get(script.Groups[1].Value).Body : script.Groups[2].Value);
            }

            Dictionary<string, string[]> empty = Click(scripts, new { edNO = "", AreaName = "华东" }, "button1");
            Dictionary<string, string[]> filled = Click(scripts, new { edNO = "001", AreaName = "华东" }, "button1");

            Assert.Empty(empty["sent"]);
            Assert.Equal(new[] { "“地区编号”不能为空" }, empty["messages"]);
            Assert.Empty(filled["messages"]);
            string save = Assert.Single(filled["sent"]);
            Assert.StartsWith("/D9/D9.Base.AreaEdit.ajax/Save {\"model\":{", save);
            Assert.Contains("\"AreaNO\":\"001\",\"AreaName\":\"华东\"", save);
        }

        // The page's scripts run under node with the values typed in and the button clicked: what was
        // sent ("url body") and the messages shown.
        private static Dictionary<string, string[]> Click(List<string> scripts, object values, string button)
        {
            string driver = Path.Combine(Path.GetDirectoryName(typeof(ValidationTests).Assembly.Location), "..", "Views", "ValidationPage.js");
            var start = new ProcessStartInfo("node", "\"" + driver + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (Process node = Process.Start(start))
            {
                byte[] input = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { scripts, values, click = button }));
                node.StandardInput.BaseStream.Write(input, 0, input.Length);
                node.StandardInput.Close();
                string output = node.StandardOutput.ReadToEnd();
                node.WaitForExit();
                Assert.True(node.ExitCode == 0, output);
                return JsonConvert.DeserializeObject<Dictionary<string, string[]>>(output);
            }
        }
    }
}
