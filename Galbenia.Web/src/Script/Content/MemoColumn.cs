/*
 * Text column whose value passes through HtmlUtils.TextToHtml before it is written.
 */
using Galbenia.Web.Script.Content;

namespace Galbenia.Web.Script.Content
{
	public class MemoColumn : TextColumn
	{
		public MemoColumn()
		{
			this.isMemo = true;	        
		}
	}
}
