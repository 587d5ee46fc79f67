/*
 * Provides helpers for Silverlight pages. It turns chart items into a plain hash for the client
 * and reads a verification code from session. It also versions a xap file by its last write time.
 * `AddVersionTag` records the xap path and its tag in session. `CheckXapHasNewVersion` later
 * recomputes the tag from the file and compares it with the recorded one. A changed file on disk
 * therefore makes it report a new version.
 */
namespace Galbenia.Web.Script {
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Web;
  using System.Web.Caching;
  using System.Web.SessionState;
  using System.Web.UI;
  using Galbenia.Configuration;
  using Galbenia.Web.UI;
  using Galbenia.Web.Script.UI;
  using Galbenia.Web.Common;

  public static class SilverlightUI {

    /// <summary>
    /// Session keys shared by `SaveXapVersion` and `CheckXapHasNewVersion`.
    /// </summary>
    const string XapKey = "__Xap";
    const string XapVersionKey = "__XapVersion";

    /// <summary>
    /// Result shape: an "items" list, one entry per chart item, holding its title, x labels as a
    /// string array, and y values as a double array.
    /// </summary>
    internal static object GetChartData(ChartDataSourceBase dataSource) {
      IHashObject data = new HashObject();

      IHashObjectList list = new HashObjectList();

      foreach (ChartItem item in dataSource.ChartItems) {
        IHashObject chartItem = new HashObject();

        chartItem["title"] = item.Title;

        IList<string> xLabels = item.AxisXLabels;
        string[] xLabelArray = new string[xLabels.Count];
        xLabels.CopyTo( xLabelArray, 0 );
        chartItem["xLabels"] = xLabelArray;

        IDictionary<double, double> datas = item.Data;
        double[] yValues = new double[ datas.Count ];
        // Only the dictionary values are kept, in the order the dictionary enumerates them, while
        // the keys are discarded.
        datas.Values.CopyTo( yValues, 0 );
        chartItem["yValues"] = yValues;

        list.Add(chartItem);
      }

      data["items"] = list;
      return data;
    }

    public static string GetLastVerificationCode(string id) {
      if (String.IsNullOrEmpty(id)) {
        throw new ArgumentNullException("id");
      }

      var context = HttpContext.Current;
      if (context == null || context.Request == null) {
        throw new ArgumentException("HttpContext.Current");
      }

      var sessionKey = UI.VerificationCode.GetVerificationCodeSessionKey(id);
      // Returns null when nothing is stored under the key for this id.
      return (string)context.Session[sessionKey];
    }

    internal static string AddVersionTag(string xap, HttpSessionState session) {
      int? versionTag = GetVersionTag(xap);

      // A missing or empty path, or a file that does not exist, leaves the URL unchanged and
      // records nothing in session.
      if (versionTag == null)
        return xap;

      SaveXapVersion(session, xap, (int)versionTag);

      // For example, xap "ClientBin/App.xap" with tag 42 becomes "ClientBin/App.xap?v=42".
      return String.Format("{0}?v={1}", xap, versionTag);
    }

    private static int? GetVersionTag(string xap) {
      if (String.IsNullOrEmpty(xap)) return null;

      // The relative path is resolved under the application base directory, with forward slashes
      // turned into backslashes first.
      string xapPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xap.Replace('/', '\\'));

      if (!File.Exists(xapPath)) return null;

      DateTime lastWriteTime = File.GetLastWriteTime(xapPath);

      // 把毫秒省略掉
      DateTime at = new DateTime( lastWriteTime.Year, lastWriteTime.Month, lastWriteTime.Day, lastWriteTime.Hour, lastWriteTime.Minute, lastWriteTime.Second );

      // The tag is derived only from the truncated time, so the same file modification second
      // always yields the same tag.
      return InternalUtils.GetVersionTag( at );
    }

    private static void SaveXapVersion(HttpSessionState session, string xap, int versionTag) {
      // Without a session the tag is still appended to the URL, but no later version check can
      // succeed.
      if (session == null) return;

      session[XapKey] = xap;
      session[XapVersionKey] = versionTag;
    }

    public static bool CheckXapHasNewVersion() {
      var context = HttpContext.Current;
      if (context == null || context.Session == null) {
        return false;
      }

      HttpSessionState session = context.Session;

      object xapObj = session[XapKey];
      object xapVersionObj = session[XapVersionKey];
      // Returns false until `AddVersionTag` has stored both values in this session.
      if (xapObj == null || xapVersionObj == null)
        return false;

      int? xapVersion = GetVersionTag( xapObj as string );
      if (xapVersion == null)
        return false;

      // For example, stored tag 5 and a file that now yields 7 returns true, while an equal tag
      // returns false.
      return xapVersion.Value != Convert.ToInt32(xapVersionObj);
    }

  }

}
