/*
 * Turns a raw HTTP user-agent string into a compact label for logging. ParseBrowser picks the
 * first matching browser family, pulls a version with a regex, and adds an OS part and, for IE
 * only, the highest .NET CLR version, joined by "|". Agents that match no family are checked
 * against a spider table, and the raw agent comes back when that fails too. OS names go through a
 * shared substitution table. Test replays pairs of agent and expected label from a local text file
 * and prints every mismatch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Common
{
    public static class UserAgent
    {
        /// <summary>
        /// SpiderStrs and Spiders are parallel arrays: a match on SpiderStrs[i] yields the label
        /// Spiders[i], so both must keep the same length and order.
        /// </summary>
        private static readonly string[] SpiderStrs = new string[6] { "Baiduspider", "Googlebot", "Yahoo! Slurp", "msnbot", "YoudaoBot", "szstar_web_crawler" };
        private static readonly string[] Spiders = new string[6] { "Baidu", "Google", "Yahoo", "Msn", "Youdao", "Szstar" };
        /// <summary>
        /// OSStrs and OSs are parallel arrays used by ReplaceOS; each OSStrs[i] is replaced by
        /// OSs[i], in array order.
        /// </summary>
        private static readonly string[] OSStrs = new string[6] { "Windows 98", "Windows NT 4.0", "Windows NT 5.0", "Windows NT 5.1", "Windows NT 5.2", "Windows NT 6.0" };
        private static readonly string[] OSs = new string[6] { "Win98", "Win99", "Win2000", "WinXP", "Win2003", "Vista" };

        /// <summary>
        /// Expects an even number of non-empty lines, alternating an agent with its expected label,
        /// and writes a summary line only when no pair mismatched.
        /// </summary>
        public static void Test()
        {
            string s = File.ReadAllText(@"E:\trd\galbenia2\Galbenia.NET\src\Galbenia.Web.Extensions\Common\UserAgent.txt");
            string[] lines = s.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // The split is on '\n' only, so trimming '\r' lets files with CRLF endings compare
                // equal.
                lines[i] = lines[i].Trim('\r', ' ');
                Debug.Assert(lines[i].Length > 0);
            }
            Debug.Assert(lines.Length > 0 && lines.Length % 2 == 0);

            int error = 0;
            for (int i = 0; i < lines.Length / 2; i++)
            {
                string userAgent = lines[i * 2];
                string expected = lines[i * 2 + 1];
                string result = ParseBrowser(userAgent);
                if (expected != result)
                {
                    Console.WriteLine(userAgent);
                    Console.WriteLine("  " + result);
                    error++;
                }
            }
            if (error == 0)
            {
                Console.WriteLine("完全匹配");
            }
        }

        /// <summary>
        /// Null or empty input gives null, and an unrecognised non-spider agent is returned
        /// unchanged. For example, "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR
        /// 1.1.4322)" gives "IE6.0|WinXP|.NET1.1".
        /// </summary>
        public static string ParseBrowser(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
                return null;

            string browser = null;
            string version = null;
            string os = null;

            string dot = null;
            // A plain MSIE token gives the version after "MSIE". Trident-only agents take it from
            // "rv:", so "Trident/7.0; rv:11.0)" yields "11.0".
            bool isIE = userAgent.Contains(" MSIE ");
            if (isIE || userAgent.Contains("Trident/"))
            {
                browser = "IE";
                version = GetVersion(userAgent, isIE ? @"MSIE\s(\d+\.\d+)" : @"rv:(\d+\.\d+)");                
                os = ParseIEOS(userAgent);
                dot=ParseDotNet(userAgent);
            }
            else if (userAgent.IndexOf(" Firefox/") > -1)
            {
                browser = "Firefox";
                version = GetVersion(userAgent, @"\sFirefox\/(\d+\.\d+)");
                os = ParseOtherOS(userAgent);
            }
            else if (userAgent.IndexOf("Opera/") > -1)
            {
                browser = "Opera";
                version = GetVersion(userAgent, @"Opera\/(\d+\.\d+)");
                os = ParseOtherOS(userAgent);
            }
            else if (userAgent.IndexOf(" AppleWebKit/") > -1)
            {
                browser = "Safari";
                version = GetVersion(userAgent, @"\sAppleWebKit\/(\d+(\.\d+)?)");
                os = ParseOtherOS(userAgent);
            }
            else
            {
                // This is the only branch that can leave browser null, which makes the method
                // return the raw agent.
                browser = DetectSpider(userAgent);
            }
            // The version is glued directly to the name without a separator, e.g. "Firefox" and
            // "3.6" give "Firefox3.6". A failed regex match yields an empty string, not null, so
            // the name alone remains.
            if (browser != null)
            {
                string s = browser;
                if (version != null)
                {
                    s += version;
                }
                if (os != null)
                {
                    s += "|" + os;
                }
                if (dot != null)
                {
                    s += "|" + dot;
                }

                return s;
            }
            else
                return userAgent;
        }

        /// <summary>
        /// Returns the first table entry found anywhere in the agent, in array order, or null.
        /// </summary>
        private static string DetectSpider(string userAgent)
        {
            for (int i = 0; i < SpiderStrs.Length; i++)
            {
                if (userAgent.IndexOf(SpiderStrs[i]) > -1)
                {
                    return "Spider_" + Spiders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Replacements run one after another on the growing result, so a later pattern sees the
        /// output of earlier ones. The to array must be at least as long as from.
        /// </summary>
        private static string Replace(string str, string[] from, string[] to)
        {
            for (int i = 0; i < from.Length; i++)
            {
                str = str.Replace(from[i], to[i]);
            }
            return str;
        }

        private static string ReplaceOS(string os)
        {
            return Replace(os, OSStrs, OSs);
        }

        /// <summary>
        /// Takes the text from the first "Win" up to the first ".NET", or up to the first ')' when
        /// ".NET" is absent. For "...; Windows NT 5.1; .NET CLR..." this gives "Windows NT 5.1",
        /// which becomes "WinXP". It returns null when there is no "Win", or when no end marker is
        /// found at index above 0.
        /// </summary>
        private static string ParseIEOS(string userAgent)
        {
            int beg = userAgent.IndexOf("Win");
            int end = userAgent.IndexOf(".NET");
            if (end < 0)
            {
                end = userAgent.IndexOf(')');
            }
            if (beg >= 0 && end > 0)
            {
                // A span shorter than 3, including an end that falls before "Win", returns a fixed
                // marker followed by the whole agent.
                if (end - beg < 3)
                    return string.Format("无法识别|{0}",userAgent);
                string os = userAgent.Substring(beg, end - beg).Trim(new[] { ' ', ';' });
                os = ReplaceOS(os);
                // Without ".NET" the span runs to ')', e.g. "Windows NT 6.1; Trident/7.0;
                // rv:11.0", so it is cut at the first ';' to keep "Windows NT 6.1".
                int k = os.IndexOf(';');
                if (k > 0)
                {
                    os = os.Substring(0, k);
                }
                return os;
            }
            return null;
        }

        /// <summary>
        /// Works only inside the first parentheses. A "Windows NT" token is cut at its next ';' and
        /// mapped. Otherwise the whole parenthesised text is returned, e.g. "X11; Linux x86_64".
        /// With no parentheses the full agent comes back.
        /// </summary>
        private static string ParseOtherOS(string userAgent)
        {
            int beg = userAgent.IndexOf("(");
            int end = userAgent.IndexOf(")");
            if (beg >= 0 && end > 0)
            {
                if (end - beg < 2)
                    return string.Format("无法识别|{0}", userAgent);
                string ua = userAgent.Substring(beg + 1, end - beg - 1).Trim();

                beg = ua.IndexOf("Windows NT");
                if (beg >= 0)
                {
                    end = ua.IndexOf(';', beg);
                    // IndexOf returns -1 when no ';' follows, so the token runs to the end, e.g.
                    // "Windows NT 6.0" becomes "Vista".
                    if (end <= 0)
                    {
                        end = ua.Length;
                    }
                    string os = ua.Substring(beg, end - beg).Trim();
                    os = ReplaceOS(os);
                    return os;
                }
                return ua;
            }
            else
            {
                return userAgent;
            }
        }

        /// <summary>
        /// Returns capture group 1, or an empty string when the pattern does not match.
        /// </summary>
        private static string GetVersion(string userAgent, string regex)
        {
            return Regex.Match(userAgent, regex).Groups[1].Value;
        }

        private static string ParseDotNet(string userAgent)
        {
            int v = 0;
            int p;
            decimal maxVersion = 0.0m;
            // Reads the three characters after every ".NET CLR " (fewer at the end of the agent) and
            // keeps the largest. For example, "1.1" and "2.0" give ".NET2.0".
            while ((p = userAgent.IndexOf(".NET CLR ", v)) >= 0)
            {
                if (p >= 0)
                {
                    string clr = userAgent.Substring(p + ".NET CLR ".Length, Math.Min(3, userAgent.Length - p - ".NET CLR ".Length));
                    decimal d;
                    if (decimal.TryParse(clr, out d))
                    {
                        maxVersion = Math.Max(maxVersion, d);
                    }
                }
                // Moves the search start past the three characters just read, capped at the
                // length, so the loop always advances and ends.
                v = Math.Min(p + ".NET CLR ".Length + 3, userAgent.Length);
            }
            // Returns null when no version parsed above zero. Otherwise the decimal keeps its
            // parsed digits, so 2.0 prints as ".NET2.0".
            return maxVersion > 0 ? ".NET" + maxVersion : null;
        }
    }
}
