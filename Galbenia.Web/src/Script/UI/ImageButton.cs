/*
 * Renders an input of type image. Its source is ImageSrc converted by the context, or else a web
 * resource URL resolved from Image. When a hover image is set, InitScript also sends the Image and
 * HoverImage resource URLs to script.
 */
namespace Galbenia.Web.Script.UI
{
	public class ImageButton : CustomButton
	{
        private const string cImageButton = "ImageButton";

		private string imageSrc;
        private string image;
        private string hoverImage;

        protected override string GetCssClass()
        {
    		return cImageButton;
		}

        protected override string GetScriptTypeName()
        {
    		return cImageButton;
    	}

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
			writer.WriteBeginInput();
			writer.WriteTypeAttribute("image");
            // At least one of Image or ImageSrc is required; with neither, a
            // MissingAttributeException naming Image is thrown.
            if (string.IsNullOrEmpty(image)&&string.IsNullOrEmpty(imageSrc)) throw new MissingAttributeException("Image");
			// ImageSrc wins when both are given.
			writer.WriteSrcAttribute(!string.IsNullOrEmpty(imageSrc) ? context.ConvertUrl(imageSrc) : ImageUrl);
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
			// Closes the input begun in BeginRender.
			writer.WriteEndTag();    
        }

		protected override void InitScript()
		{
			base.InitScript();
            if (!string.IsNullOrEmpty(imageSrc))
            {
                AddScriptProperty("imageSrc", imageSrc);
            }
            if (!string.IsNullOrEmpty(hoverImage))
            {
                // Both URLs here are resolved from Image and HoverImage as web resources.
                AddScriptProperty("imageUrl", ImageUrl);
                AddScriptProperty("hoverImageUrl", HoverImageUrl);
            }
		}

        public string ImageSrc
        {
            get { return imageSrc; }
            set { imageSrc = value; }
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

		private string ImageUrl
		{
            get { return Page.GetWebResourceUrl(image); }
		}

		private string HoverImageUrl
		{
            get { return Page.GetWebResourceUrl(hoverImage); }
        }
    }
}
