/*
 * Loads an embedded bitmap on first access and caches it in a static field, so later reads return
 * the same Bitmap object.
 */
using System.Drawing;
using System.IO;

namespace ElreRia.UpgradePackage.Properties
{
    /// <summary>
    /// 窗体用到的图片，作为程序集内嵌资源读取
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _d1;

        /// <summary>
        /// 向导左侧的图片
        /// </summary>
        internal static Bitmap d1
        {
            get
            {
                if (_d1 == null)
                {
                    _d1 = LoadBitmap("ElreRia.UpgradePackage.Properties.d1.png");
                }
                return _d1;
            }
        }

        private static Bitmap LoadBitmap(string name)
        {
            // GetManifestResourceStream returns null for an unknown name, and CopyTo would then
            // throw NullReferenceException.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            {
                // Bitmap 需要流在其生命周期内可读，故先复制到内存
                MemoryStream copy = new MemoryStream();
                // The using block closes the resource stream. The MemoryStream copy stays open,
                // held by the Bitmap.
                stream.CopyTo(copy);
                return new Bitmap(copy);
            }
        }
    }
}
