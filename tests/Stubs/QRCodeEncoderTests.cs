using System.Drawing;
using System.Text;
using ThoughtWorks.QRCode.Codec;
using Xunit;

namespace D9.Tests.Stubs
{
    public class QRCodeEncoderTests
    {
        [Fact]
        public void MakeQRCodeSettingsDrawTheSmallestSymbolAtFourPixelsPerModule()
        {
            // The settings of the MakeQRCode page.
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            encoder.QRCodeVersion = 0;
            encoder.QRCodeScale = 4;

            using (Bitmap bitmap = encoder.Encode("D9", Encoding.UTF8))
            {
                // Version 1 has 21 modules, plus a quiet zone of 4 on each side: 29 * 4 pixels.
                Assert.Equal(116, bitmap.Width);
                Assert.Equal(116, bitmap.Height);
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
                // The outer corner of the top-left finder pattern is the first dark module.
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(16, 16).ToArgb());
            }
        }
    }
}
