/*
 * Renders an object element for a plugin movie: id, class id and size attributes, a param child
 * for each non-null setting, and a nested embed element that repeats those settings as attributes.
 * Sizes are held as strings, and the int constructor converts them. In Render, the first
 * WriteEndTag closes the embed and the second closes the object.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{	
	public class Flash : AbstractHtmlTag
	{
		public Flash(int width, int height, string movie, string flashVars)
			: this(width.ToString(), height.ToString(), movie, flashVars)
		{
		}
		
		private string id;
		private string width;
		private string height;
		private string movie;
		private string flashVars;
		/// <summary>
		/// These defaults apply unless VMode, AllowNetworking or WriteCodeBase are changed before
		/// Render.
		/// </summary>
		private string vmode = "opaque";
		private string allowNetworking = "all";
		private bool writeCodeBase = true;

		public Flash(string width, string height, string movie, string flashVars)
		{
			this.width = width;
			this.height = height;
			this.movie = movie;
			this.flashVars = flashVars;
		}

		#region 属性
		/// <value>The id.</value>
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
		
		/// <value>The V mode.</value>
		public string VMode
		{
			get { return vmode; }
			set { vmode = value; }
		}
		
		/// <value>The allow networking.</value>
		public string AllowNetworking
		{
			get { return allowNetworking; }
			set { allowNetworking = value; }
		}

		/// <value>if the codebase url attribute will be written</value>
		internal bool WriteCodeBase
		{
			get { return this.writeCodeBase; }
			set { writeCodeBase = value; }
		}
		#endregion

		public override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginObject();
			
			writer.WriteIdAttribute(this.id);
			
			writer.WriteAttribute("classid", "clsid:d27cdb6e-ae6d-11cf-96b8-444553540000");
			// The codebase attribute is left out when WriteCodeBase is false, and only code in
			// this assembly can set that property.
			if(this.writeCodeBase)
			{
				writer.WriteAttribute("codebase", "//fpdownload.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=9,0,0,0");
			}
			
			writer.WriteWidthAttribute(width);
			writer.WriteHeightAttribute(height);

			WriteParam(writer, "movie", this.movie);
			WriteParam(writer, "allowScriptAccess", "sameDomain");
			WriteParam(writer, "allownetworking", this.AllowNetworking);
			WriteParam(writer, "quality", "high");
			WriteParam(writer, "menu", "false");
			// VMode is written under the name wmode, both here and in the embed attributes.
			WriteParam(writer, "wmode", this.VMode);
			WriteParam(writer, "FlashVars", this.flashVars);
			
			#region embed
			writer.WriteBeginTag("embed");
			writer.WriteWidthAttribute(width);
			writer.WriteHeightAttribute(height);
			
			writer.WriteSrcAttribute(this.movie);
			writer.WriteTypeAttribute("application/x-shockwave-flash");
			writer.WriteAttribute("allowScriptAccess", "sameDomain");
			writer.WriteAttribute("allownetworking", this.AllowNetworking);
			writer.WriteAttribute("quality", "high");
			writer.WriteAttribute("menu", "false");
			writer.WriteAttribute("wmode", this.VMode);
			writer.WriteAttribute("FlashVars", this.flashVars);
			writer.WriteAttribute("pluginspage", "//www.macromedia.com/go/getflashplayer");
			writer.WriteEndTag();
			#endregion embed

			writer.WriteEndTag();
		}

		private static void WriteParam(HtmlTextWriter writer, string name, string value)
		{
			// A null value writes no param at all, so a null flashVars omits the FlashVars param.
			// An empty string is still written.
			if(value == null) return;
			
			writer.WriteBeginTag("param");
			
			writer.WriteAttribute("name", name);
			writer.WriteAttribute("value", value);
			
			writer.WriteEndTag();
		}
	}
}
