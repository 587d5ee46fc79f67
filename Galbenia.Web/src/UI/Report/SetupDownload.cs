/*
 * Sends a setup executable from the application's setup folder as a download. A query flag chooses
 * between two installers, each with its own fixed download name. A missing file yields a 404.
 * Otherwise the headers are written and flushed, the file is transmitted if the client is still
 * connected, and the controller is then marked ended.
 */
using System;
using System.Text;
using Galbenia.Web.Script;
using Galbenia.Configuration;
using System.IO;
using Galbenia.Web.Common;

namespace Galbenia.Web.UI.Report
{
    public class SetupDownload : FileContent
    {
        public override void Initialize()
        {
            base.Initialize();

            // Exact, case-sensitive match: only "True" selects the configurable installer, while
            // "true" or an absent flag picks the other one.
            bool useGalbeniaReport = Request.QueryString["UseGalbeniaReport"] == "True";

            string programName = AppSettings.GetString("Galbenia.GalbeniaReportSetupName");
            // An empty configured name falls back to a fixed default before ".exe" is appended.
            string fileName = useGalbeniaReport ? string.Format("{0}.exe", string.IsNullOrEmpty(programName) ? "任我行终极打印" : programName) : "任我行打印管理器.exe";
            string basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup");
            string filePath = Path.Combine(basePath, fileName);
            if (!File.Exists(filePath))
            {
                // 未找到指定的资源。
                throw new System.Web.HttpException(404, "setup/" + fileName + " 文件不存在");
            }

            string saveFileName = useGalbeniaReport ? "GalbeniaReport.exe" : "CalmebexPrint.exe";
            Response.AddHeader("Content-Disposition", WebUtils.EncodeAttachmentFileName(saveFileName));
            Response.ContentType = "application/octet-stream";

            // Open the file
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The file is opened only to read its length for Content-Length. Convert.ToInt32
                // throws OverflowException for files larger than int.MaxValue bytes.
                int intBufferSize = Convert.ToInt32(fs.Length);
                Response.AddHeader("Content-Length", intBufferSize.ToString());
            }
            Response.Buffer = true;
            Response.Flush();
            // Stream out the file
            if (Response.IsClientConnected)
            {
                Response.TransmitFile(filePath);
            }

            End();
        }
    }
}
