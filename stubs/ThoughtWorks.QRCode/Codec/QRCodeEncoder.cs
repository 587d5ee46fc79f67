// Stands in for ThoughtWorks.QRCode.Codec.QRCodeEncoder, the ThoughtWorks QR code encoder. The
// encoding and drawing are QRCoder's (NuGet); this class keeps the encoder's settings and names.
using System;
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE
        {
            BYTE
        }

        public enum ERROR_CORRECTION
        {
            M
        }

        public ENCODE_MODE QRCodeEncodeMode { get; set; }

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; }

        /// <summary>
        /// Symbol version 1 to 40; 0 takes the smallest version that holds the data.
        /// </summary>
        public int QRCodeVersion { get; set; }

        /// <summary>
        /// Pixels per module.
        /// </summary>
        public int QRCodeScale { get; set; }

        public QRCodeEncoder()
        {
            QRCodeEncodeMode = ENCODE_MODE.BYTE;
            QRCodeErrorCorrect = ERROR_CORRECTION.M;
            QRCodeVersion = 0;
            QRCodeScale = 4;
        }

        /// <summary>
        /// Draws content, written in encoding, as a QR code: black modules on white, with the
        /// four-module quiet zone around the symbol.
        /// </summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            if (QRCodeVersion < 0 || QRCodeVersion > 40)
            {
                throw new ArgumentOutOfRangeException("QRCodeVersion", QRCodeVersion, "QR code versions are 1 to 40, or 0 for the smallest that fits");
            }
            // The bytes of the given encoding are carried one byte per character (ISO-8859-1),
            // which QRCoder writes back as exactly those bytes.
            string bytes = Encoding.GetEncoding(28591).GetString(encoding.GetBytes(content));
            QRCodeGenerator.ECCLevel level = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(bytes, level, false, false, QRCodeGenerator.EciMode.Default, QRCodeVersion == 0 ? -1 : QRCodeVersion))
            using (QRCoder.QRCode code = new QRCoder.QRCode(data))
            {
                return code.GetGraphic(QRCodeScale, Color.Black, Color.White, true);
            }
        }
    }
}
