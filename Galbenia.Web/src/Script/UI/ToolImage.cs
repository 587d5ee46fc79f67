/*
 * Renders a toolbar image through RenderImg with the configured width and a fixed height of 16
 * pixels. ImageSrc, Image and SkinImage are all handed to RenderImg together.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 工具条上的图片项（例如字体选择），高 16 像素，宽度可设。
    /// </summary>
    public class ToolImage : ToolItem {
        const string cToolImage = "ToolImage";
        string imageSrc;
        string image;
        string skinImage;
        /// <summary>
        /// Defaults to 16, which gives a square 16 by 16 image unless Width is set.
        /// </summary>
        int width = 16;

        public override string GetCssClass() {
            // A non-empty Name is added as a second CSS class. For example, Name "Bold" gives
            // "ToolImage Bold".
            if (!string.IsNullOrEmpty(Name)) {
                return cToolImage + " " + Name;
            }
            return cToolImage;
        }

        protected override string GetScriptTypeName() {
            return cToolImage;
        }

        protected override void Render(HtmlTextWriter writer) {
            RenderImg(writer, imageSrc, image, skinImage, width, 16);
        }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageSrc {
            get { return imageSrc; }
            set { imageSrc = value; }
        }

        /// <summary>
        /// 内嵌资源中的图片
        /// </summary>
        public string Image {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// 皮肤中的图片
        /// </summary>
        public string SkinImage {
            get { return skinImage; }
            set { skinImage = value; }
        }

        /// <summary>
        /// 宽度（像素）
        /// </summary>
        public int Width {
            get { return width; }
            set { width = value; }
        }
    }
}
