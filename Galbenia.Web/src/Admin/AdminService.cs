/*
 * Exposes web methods for browser clients: a fixed status reply, logging of client script errors,
 * client speed and client info data, and image cutting. The logging methods read their loggers
 * from Settings on every call. When no logger is configured, or the data is missing, they return
 * silently instead of failing the request. Speed items sent to `_LogGalbeniaClientSpeed` go to
 * `LogQueue` rather than straight to the logger.
 */
namespace Galbenia.Web.Admin {
  using System.Data;
  using System.Web;
  using System.Web.Security;
  using Galbenia;
  using Galbenia.Configuration;
  using Galbenia.Collections;
  using Galbenia.Logging;
  using Galbenia.Web.UI;
  using Galbenia.Web.Ajax;
  using Galbenia.Web.Common;
  using Galbenia.Web.ORM;
  using Galbenia.Web.Script;

  public class AdminService : WebService {
    [WebMethod(ReadOnlySession=false)]
    public string GetServerStatus() {
      return "在线";
    }

    [WebMethod(ReadOnlySession=true)]
    public void Log(string message) {
      // Session can be null on a request without session state, so the ID stays null in the entry
      // instead of throwing.
      string sessionID = null;
      if (HttpContext.Session != null)
        sessionID = HttpContext.Session.SessionID;

      // An anonymous object bundles browser, client IP, request ID and session ID with the
      // message, so each entry carries where it came from.
      var logEntry = new {
                           Title = "客户端JavaScript异常日志",
                           Browser = InternalUtils.GetBrowserNameVersion(),
                           ClientIP = WebUtils.GetIP(),
                           RequestID = Galbenia.Web.Common.ApplicationContext.GetValue( "_RequestID" ),
                           SessionID = sessionID,
                           Message = message
                         };

      Galbenia.Logging.Log.Error(logEntry);
    }


    [WebMethod(ReadOnlySession = true), NeedSyncProxy]
    public void LogDataGridError(string message) {
      // Reuses `Log`, so data grid errors produce the same entry shape and title as other client
      // script errors.
      Log(message);
    }

    [WebMethod(ReadOnlySession=true)]
    public void _LogGalbeniaClientSpeed(ClientLogItem item) {
      IClientSpeedLogger speedLogger = Settings.ClientSpeedLogger;
      // Items whose `RequestGuid` is below 999999 are dropped: for example, 5 is ignored while
      // 1000000 is queued.
      if (speedLogger == null || item.RequestGuid < 999999UL)
        return;
      LogQueue.Add(item);
    }

    [WebMethod(ReadOnlySession = true)]
    public void LogClientSpeed(HashObject data) {
      IClientSpeedLogger speedLogger = Settings.ClientSpeedLogger;
      if (speedLogger == null || data == null)
        return;
      speedLogger.LogClientSpeed(data);
    }

    [WebMethod(ReadOnlySession = true)]
    public void LogClientInfo(HashObject data) {
      IClientInfoLogger clientInfoLogger = Settings.ClientInfoLogger;
      if (clientInfoLogger == null || data == null)
        return;
      clientInfoLogger.LogClientInfo(data);
    }

    [WebMethod(ReadOnlySession = false)]
    public HashObject CutImage(ImageCutInfo imageCutInfo) {
      // Passes the request straight to `ImageCutUtitls`, which supplies the result hash.
      return ImageCutUtitls.CutImage( imageCutInfo );
    }
  }
}
