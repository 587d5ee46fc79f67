/*
 * Builds the AliIM status markup. The constructor sets the base link and image addresses and the
 * name "AliIM". Before each render, `fillUrlParams` adds a query string with the uid and s=1 to
 * both addresses, then the base class formats them into HTML.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// AliIM:阿里旺旺商家嵌入组件
    /// </summary>
	class EmbeddedAliIM : EmbeddedIM, IEmbeddedIM
	{
		private readonly string url_params_template = "v=2&uid={0}&site=examplesoft&s={1}&charset=utf-8s";
		
		public EmbeddedAliIM(IMStatusTag imStatusTag) : base(imStatusTag)
		{
			this.IM_URL_HREF = "http://amos.im.alisoft.com/msg.aw";
			this.IM_URL_IMG = "http://amos.im.alisoft.com/online.aw";
			this.IMName = "AliIM";
		}

		public override string GeneratorEmbeddedHtml()
		{
			this.fillUrlParams();
			return base.GeneratorEmbeddedHtml();
		}
		
		private void fillUrlParams() {
			// With no tag a literal "{imid}" stays in the address, as in the shared template
			// `IMStatusColumn` builds. `RunEmbeddedIM` creates this object for a tag only when
			// `AliIM` is non-empty.
			string uid = imStatusTag == null ? "{imid}" : imStatusTag.AliIM.Trim();
			string params1 = string.Format(url_params_template, uid, "1");
			// The query is appended to the current values, so each call adds another one.
			IM_URL_IMG = string.Format("{0}?{1}", IM_URL_IMG, params1);
			IM_URL_HREF = string.Format("{0}?{1}", IM_URL_HREF, params1);
		}
	}
}
