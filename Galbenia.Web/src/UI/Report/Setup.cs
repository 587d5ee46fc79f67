/*
 * Fills the values that a printing setup help page shows when printing fails. It sets the product
 * name, the download URL, the failure cause and the retry advice, plus optional links for browser
 * settings and Excel export. Query string parameters pick the product variant, the cause text and
 * whether the export link appears. The page template reads the results from `Context`.
 */
namespace Galbenia.Web.UI.Report {
  using System;
  using System.Data;
  using System.Web;
  using Galbenia;
  using Galbenia.Configuration;
  using Galbenia.Collections;
  using Galbenia.Web.UI;
  using Galbenia.Web.Script;
  using System.Web.Security;

public class Setup : Page {

  public override void Initialize() {
    base.Initialize();

    Version os = Environment.OSVersion.Version;

    // The flag matches only the exact string "True", case-sensitively.
    bool useGalbeniaReport = Request.QueryString["UseGalbeniaReport"] == "True";

    string galbeniaReportSetupName = AppSettings.GetString( "Galbenia.GalbeniaReportSetupName" );
    // The configured app setting name wins when it is set; otherwise one of two fixed default
    // names is used, chosen by the flag.
    string reportSetupName = useGalbeniaReport
                          ? String.IsNullOrEmpty( galbeniaReportSetupName )
                            ? "任我行终极打印"
                            : galbeniaReportSetupName
                          : "任我行打印管理器";
    this.Context["Name"] = reportSetupName;

    string reportSetupUrl = "SetupDownload.gspx";
    if ( useGalbeniaReport )
      reportSetupUrl += "?UseGalbeniaReport=True";
    this.Context["Url"] = reportSetupUrl;

    string cause = "不能打印。" + reportSetupName;
    string currentVersion = Request.QueryString["Version"];
    string retryText;
    // No `Version` parameter means the component is missing or too old. A supplied one is shown
    // next to `Required`, as with Version=1.2 and Required=1.5. Both are HTML-encoded before going
    // into the page.
    if ( string.IsNullOrEmpty( currentVersion ) ) {
      cause += "没有安装或版本太低";
      retryText = "关闭窗口并重试";
    } else {
      cause += string.Format( "当前版本“{0}”低于要求的“{1}”", HttpUtility.HtmlEncode( currentVersion ), HttpUtility.HtmlEncode( Request.QueryString["Required"] ) );
      retryText = "关闭浏览器后重试";
    }

    string ieOption = string.Empty;
    // Only IE 7 or later gets the extra settings link; other browsers get an empty string.
    if ( Request.Browser.IsBrowser( "IE" ) && Request.Browser.MajorVersion >= 7 ) {
      ieOption = "<span class=\"dot\">■</span><a href=\"IEOption.gspx\" target=\"_blank\">并请点这里查看需要的额外设置，否则安装后无法正常使用</a><br /><br />";
    }
    this.Context["IEOption"] = ieOption;

    this.Context["Cause"] = cause;
    this.Context["RetryText"] = retryText;

    string exportOption = string.Empty;
    // Any non-empty `NoExport` value hides the Excel export link.
    if ( string.IsNullOrEmpty( Request.QueryString["NoExport"] ) ) {
      exportOption = "<span class=\"dot\">■</span><a href=\"#\" onclick=\"_doExportXls();return false;\">如果您现在不想安装，也可以点这里 导出数据到Excel</a>";
    }
    this.Context["ExportOption"] = exportOption;
  }
}

}
