/*
 * Runs the script named by the required Url attribute through the current context and writes its
 * output to this writer.
 */
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Script.Core
{
	public class IncludeTag : Tag
	{
		private string url;
		
		public override void DoTag(HtmlTextWriter writer)
		{
			if ( url == null )
			{
				throw new MissingAttributeException("Url");
			}
			context.RunScript(url, writer);
		}
		
		public string Url
		{
			get { return url; }
			set { url = value; }
		}
	}
}
