/*
 * Renders an image that links to `Url`. The image source comes from `ImageSrc`, converted through
 * the script context, or else from `ImageUrl` as a web resource URL. The width, height, hint text
 * and CSS class go onto the image. The image is then nested inside an anchor that carries the link
 * target.
 */
namespace Galbenia.Web.Script.Content {
    using System;
    using Galbenia.Web.Html;

    public class ImageLink : CustomLink {
        private string imageSrc;
        private string imageUrl;
        private int imageWidth;
        private int imageHeight;
        private ImageAlign imageAlign;

        protected override void DoRender(HtmlTextWriter writer) {
            // A missing `Url` fails the render with a missing-attribute error before any markup is
            // written.
            if (String.IsNullOrEmpty(this.url))
                throw new MissingAttributeException("Url");

            Img img = new Img(
                !String.IsNullOrEmpty(this.imageSrc) ? this.context.ConvertUrl(this.imageSrc) : this.context.PageInfo.GetWebResourceUrl(this.imageUrl),
                this.imageWidth,
                this.imageHeight,
                this.hint,
                this.CssClass
                );

            if (String.IsNullOrEmpty(this.url)) {
                img.Render(writer);
            } else {
                // The align attribute is set only on the path that wraps the image in an anchor.
                img["align"] = HtmlTextWriter.ImageAlignToString(this.imageAlign);
                A a = new A(this.context.ConvertUrl(this.url), null, this.Target);
                a.AppendChild(img);
                a.Render(writer);
            }
        }

        public string ImageSrc {
            get { return this.imageSrc; }
            set { this.imageSrc = value; }
        }

        public string ImageUrl {
            get { return this.imageUrl; }
            set { this.imageUrl = value; }
        }

        public int ImageWidth {
            get { return this.imageWidth; }
            set { this.imageWidth = value; }
        }

        public int ImageHeight {
            get { return this.imageHeight; }
            set { this.imageHeight = value; }
        }

        public ImageAlign ImageAlign {
            get { return this.imageAlign; }
            set { this.imageAlign = value; }
        }
    }
}
