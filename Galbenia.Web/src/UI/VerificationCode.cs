/*
 * Serves a verification image. It generates a random numeric code, draws it over random lines and
 * under random noise pixels, and writes the image as PNG or GIF. It then stores the code in
 * session under the ID supplied in the request. The ID parameter is required, and Len sets the
 * digit count.
 */
using System;
using System.Text;
using Galbenia.Web.Script;
using System.Drawing;
using System.Web;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.UI
{
    public class VerificationCode : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();

            string id = Request.QueryString["ID"];
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("ID");
            }

            // A missing, unparsable or non-positive Len gives 4 digits, and anything above 16 is
            // capped at 16. For example, "abc" becomes 4 and "20" becomes 16.
            int len = 0;
            string s = Request.QueryString["Len"];
            if (!string.IsNullOrEmpty(s))
            {
                int.TryParse(s, out len);
            }
            if (len <= 0) len = 4;
            if (len > 16) len = 16;
            
            // The code is generated first because its length sizes the image at 11 pixels per
            // digit by 21 pixels high; 4 digits give a 44 by 21 bitmap.
            string validateNumStr = GenCode(len);
            // 1.在Web窗体页面中创建一个Bitmap对象
            Bitmap map = new Bitmap(len*11, 21);
            Graphics g = Graphics.FromImage(map);
            try
            {
                Random r = new Random(DateTime.Now.Millisecond);

                //2.清空图片背景色
                g.Clear(Color.White);
                //3.画图片的干扰线
                for (int i = 0; i < 8; i++)
                {
                    int x1 = r.Next(map.Width);
                    int y1 = r.Next(map.Height);
                    int x2 = r.Next(map.Width);
                    int y2 = r.Next(map.Height);
                    // Random.Next returns a non-negative value, so the alpha byte of these colours
                    // is at most 127, and both the lines and the noise pixels are partly
                    // transparent.
                    g.DrawLine(new Pen(Color.FromArgb(r.Next())), x1, y1, x2, y2);
                }
                Font font = new System.Drawing.Font("Arial", 12);
                //4.写验证码
                g.DrawString(validateNumStr, font, new LinearGradientBrush(new Rectangle(0, 0, map.Width, map.Height), Color.Blue, Color.Red, 1.2f), 2, 2);
                //5.画图片的前景噪音点
                for (int i = 0; i < 32; i++)
                {
                    int x = r.Next(map.Width);
                    int y = r.Next(map.Height);
                    map.SetPixel(x, y, Color.FromArgb(r.Next()));
                }
                //6.输出图片并保存到Session   
                System.Web.HttpResponse response = Response;
                response.Clear();
                MemoryStream ms = new MemoryStream();
                // Exactly "true" selects PNG; any other value gives GIF.
                if (Request.QueryString["SL"] == "true")
                {
                    map.Save(ms, ImageFormat.Png);
                    response.ContentType = "image/x-png";
                }
                else
                {
                    map.Save(ms, ImageFormat.Gif);
                    response.ContentType = "image/gif";
                }

                response.BinaryWrite(ms.ToArray());

                // Fully qualified because this class has the same name. The code is stored only
                // after the image bytes have been written, keyed by the request's ID.
                Galbenia.Web.Script.UI.VerificationCode.SetLastValue(Session, id, validateNumStr);

                End();
            }
            finally
            {
                g.Dispose();
                map.Dispose();
            }
        }

        /// <summary>
        /// Draws random bytes and rejects any value of 250 or above, so the remaining values 0 to
        /// 249 split evenly, 25 to each digit. For example, byte 137 yields 7, while byte 253 is
        /// discarded and redrawn.
        /// </summary>
        private static string GenCode(int length)
        {
            string validateNumStr = string.Empty;
            //1.随机产生指定个数的数字
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    do
                    {
                        rng.GetBytes(buffer);
                    }
                    while (buffer[0] >= 250);
                    validateNumStr += (buffer[0] % 10).ToString();
                }
            }
            return validateNumStr;
        }
    }

}
