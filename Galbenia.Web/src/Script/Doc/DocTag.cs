/*
 * Renders a document page in one of two modes. With a master page, it runs its own body first,
 * stores its title in the context under __Title, and then runs the master script, whose Title
 * getter picks up that stored title. Without one, it renders the body into a buffer first. CSS
 * links and style blocks registered during the body can then still go into the head, which is
 * written before the buffered body.
 */
using System;
using System.Collections.Specialized;

namespace Galbenia.Web.Script.Doc
{
	public class DocTag : Tag
	{
		private const string cContextTitle = "__Title";

		private string title = "无标题页";
		private string charset = "gb2312";
		private string masterPage;
		private CssStyleCollection style = new CssStyleCollection();
		private NameValueCollection cssLinks = new NameValueCollection();
		private NameValueCollection styleBlocks = new NameValueCollection();

		public override void DoTag(HtmlTextWriter writer)
		{
			if ( HasMasterPage )
			{
				// The body runs before the title is stored and the master page script starts.
				InvokeBody(writer);
				context[cContextTitle] = title;
				
				context.RunScript(masterPage, writer);
			}
			else
			{								
				string rootPath = GalbeniaWebResoruceRootPath;
				// The fixed key __skin means repeated registration replaces this link instead of
				// adding a second one.
				RegisterCssLink("__skin", rootPath + "skins/doc/doc.css");
				
				// The body goes into a StringBuilder so that the head, which follows the body's
				// registrations, can be written ahead of it.
				System.Text.StringBuilder	body = new System.Text.StringBuilder(0x10000);
				HtmlTextWriter				bodyWriter = new HtmlTextWriter(body, writer.Indenting);

				bodyWriter.WriteBeginBody();
				bodyWriter.WriteStyleAttribute(style.Value);
				
				InvokeBody(bodyWriter);
				
				bodyWriter.WriteEndTag();

				writer.WriteBeginHtml();
				
				writer.WriteBeginHead();

				writer.WriteTitle(this.Title);
				writer.WriteContentType(charset);

				for ( int i = 0; i < cssLinks.Count; i++ )
				{
					writer.WriteCssLink(cssLinks[i]);
				}

				if ( styleBlocks.Count > 0 )
				{
					for ( int i = 0; i < styleBlocks.Count; i++ )
					{
						writer.WriteBeginStyle();
						writer.WriteText(styleBlocks[i]);
						writer.WriteEndTag();
					}
				}

				writer.WriteEndTag();
				

				writer.Write(body.ToString());

				writer.WriteEndHtml();
			}
		}
		
		private string GalbeniaWebResoruceRootPath
		{
			get
			{
				// Outside the web, the root is empty, so resource paths stay relative.
				return context.IsWeb ? PageInfo.GetAssemblyWebResourceRootPath("Galbenia.Web", true): string.Empty;
			}
		}
		
		private void RegisterCssLink(string url)
		{
			RegisterCssLink(url, url);
		}
		
		private void RegisterCssLink(string key, string url)
		{
			cssLinks[key] = url;
		}
		
		public string GetWebResourceUrl(string path)
		{
			return context.PageInfo.GetWebResourceUrl(path);
		}

        private string GetGalbeniaWebResourceUrl(string path)
		{
			return GalbeniaWebResoruceRootPath + path;
		}
		
		public string GetSkinResourceUrl(string path)
		{
			return GetGalbeniaWebResourceUrl("skins/doc/" + path);
		}
		
		public void RegisterStyleBlock(string key, string style)
		{
			styleBlocks[key] = style;
		}
		
		public void RegisterStyleBlock(string style)
		{
			// Keys come from the current count, so two anonymous blocks get __0 and __1. A keyed
			// block with an existing key replaces the earlier value.
			RegisterStyleBlock("__" + styleBlocks.Count, style);
		}  

		public string Title
		{
			get 
			{ 
				string contextTitle = (string)context[cContextTitle];
				// A title stored in the context overrides this tag's own title, and the default
				// title is used only when neither is set.
				return (contextTitle != null) ? contextTitle : title; 
			}
			set { title = value; }
		}
		
		public string MasterPage
		{
			get { return masterPage; }
			set { masterPage = value; }
		}
		
		public bool HasMasterPage
		{
			get { return !string.IsNullOrEmpty(masterPage); }
		}
		
		public string Margin
		{
			get { return style.Margin; }
			set { style.Margin = value; }
		}
		
		public string CssStyle
		{
			get { return style.AdditionalValue; }
			set { style.AdditionalValue = value; }
		}		
	}
}
