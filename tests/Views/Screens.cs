using System;
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Galbenia.Web.Script;

namespace D9.Tests.Views
{
    /// <summary>
    /// The screens of the web application: the concrete page classes of D9 under a folder, each opened
    /// at its address (/Base/AreaEdit.gspx is D9.Base.AreaEdit) by the signed-in user of the site.
    /// </summary>
    internal static class Screens
    {
        /// <summary>The address of each concrete page class under the folder (e.g. "Base", "Report/Sale").</summary>
        internal static IEnumerable<string> Of(string folder)
        {
            string prefix = "D9." + folder.Replace('/', '.') + ".";
            return typeof(D9.Global).Assembly.GetTypes()
                .Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                    && t.FullName.StartsWith(prefix, StringComparison.Ordinal))
                .Select(t => "/" + t.FullName.Substring(3).Replace('.', '/') + ".gspx")
                .OrderBy(url => url, StringComparer.Ordinal);
        }

        /// <summary>
        /// Opens each screen with the page params given for it (JSON; none by default) and names each
        /// one that does not render: an error answer, the framework's error page or a missing view.
        /// </summary>
        internal static string[] NotRendering(IEnumerable<string> urls, IDictionary<string, string> pageParams = null)
        {
            SignedInSite site = SignedInSite.Site;
            var failures = new List<string>();
            foreach (string url in urls)
            {
                site.SignIn();
                string query = pageParams != null && pageParams.TryGetValue(url, out string json) ? "?pageParams=" + Uri.EscapeDataString(json) : string.Empty;
                Answer answer = site.Get(url + query);
                if (answer.Status != 200 || answer.Body.Contains("class='ErrorCaption'") || !answer.Body.Contains("</html>"))
                {
                    failures.Add(url + ": " + answer.Status + " " + Error(answer.Body));
                }
            }
            return failures.ToArray();
        }

        private static string Error(string body)
        {
            const string Caption = "错误信息:</span>";
            int start = body.IndexOf(Caption, StringComparison.Ordinal);
            string text = start < 0 ? body : body.Substring(start + Caption.Length);
            int end = text.IndexOf("</p>", StringComparison.Ordinal);
            text = end < 0 ? text : text.Substring(0, end);
            return text.Length > 300 ? text.Substring(0, 300) : text;
        }
    }
}
