/*
 * Read-only grid column that shows an image in each cell, centered in both header and body.
 * InitScript adds, on top of the base column properties, a click handler, image and hover-image
 * URLs resolved through Page.GetWebResourceUrl, a hint, the image size and the resource flag.
 */
using System;
using System.Web;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 字段显示时渲染图像的列
    /// </summary>
    public class ImageColumn : Column
    {
        private string image;
        private string hoverImage;
        private string onClick;
        private int imageWidth;
        private int imageHeight;

        /// <summary>
        /// Resource mode is on by default. The same true is passed as the third argument when it is
        /// added.
        /// </summary>
        private bool useResource = true;

        protected override string GetHeaderAlign()
        {
            return "center";
        }

        protected override string GetTextAlign()
        {
            return "center";
        }

        protected override string GetScriptTypeName()
        {
            return "ImageColumn";
        }

        protected override void InitScript()
        {
            // Forced every time, overriding any ReadOnly given in markup, and set before the base
            // step runs.
            ReadOnly = true;
            base.InitScript();
            AddScriptEvent("click", onClick);
            // Each URL is added only when its image name is set, so an empty name never goes to
            // GetWebResourceUrl.
            if (!String.IsNullOrEmpty(image)) AddScriptProperty("imageUrl", ImageUrl);
            if (!String.IsNullOrEmpty(hoverImage)) AddScriptProperty("hoverImageUrl", HoverImageUrl);
            AddScriptProperty("hint", hint);
            // Zero width and height mean unset, matching the defaults passed as third arguments.
            AddScriptProperty("imageWidth", imageWidth, 0);
            AddScriptProperty("imageHeight", imageHeight, 0);
            AddScriptProperty("useResource", useResource, true);
        }

        private string ImageUrl
        {
            get { return Page.GetWebResourceUrl(image); }
        }

        private string HoverImageUrl
        {
            get { return Page.GetWebResourceUrl(hoverImage); }
        }

        public string Image
        {
            get { return image; }
            set { image = value; }
        }

        public string HoverImage
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        public int ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }

        public int ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }

        public bool UseResource
        {
            get { return useResource; }
            set { useResource = value; }
        }
    }
}
