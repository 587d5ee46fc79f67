/*
 * Turns the text in the query-string key "data" into a QR code and writes it to the response as
 * PNG bytes.
 */
using System.Data.SqlClient;
using System.Text;
using System.Web.Security;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Sockets;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;

using StructureMap;
using ThoughtWorks.QRCode.Codec;

using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.BLL;

namespace D9.SysSet
{
    public class MakeQRCode : FileContent
    {
        public override void Initialize()
        {
            base.Initialize();
            string info = Request.QueryString["data"];

            QRCodeEncoder qrCodeEncoderImage = new QRCodeEncoder();
            qrCodeEncoderImage.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            qrCodeEncoderImage.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            qrCodeEncoderImage.QRCodeVersion = 0;
            qrCodeEncoderImage.QRCodeScale = 4;

            // The text becomes bytes through Encoding.Default, the system's ANSI code page, so a
            // scanner must read it with that same code page.
            Bitmap bitmap = qrCodeEncoderImage.Encode(info, System.Text.Encoding.Default);

            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Png);

            Response.BinaryWrite(ms.GetBuffer());
            // Response.End stops the page right after the image bytes, so no page markup is
            // appended to the PNG.
            Response.End();
        }
    }
}
