/*
 * Builds the QQ status markup in one of two ways. When the tag has a non-empty `Key`, it emits a
 * script element that loads `Company_URL` with that key. Otherwise it adds uin parameters to the
 * link address and image parameters to the image address, and the base class formats the
 * link-and-image template.
 */
using System;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// QQ嵌入组件
	/// </summary>
	class EmbeddedQQ : EmbeddedIM, IEmbeddedIM
	{
		//QQ组件的URL：Key值方式
		public string Company_URL { get; set; }
		
		private readonly string href_params_template = "v=3&uin={0}&site=examplesoft&menu=yes";
		private readonly string img_params_template = "p=2:{0}:{1}";

		public EmbeddedQQ(IMStatusTag imStatusTag) : base(imStatusTag)
		{
			this.IM_URL_HREF = "http://wpa.qq.com/msgrd";
			this.IM_URL_IMG = "http://wpa.qq.com/pa";
			this.Company_URL = "http://wpa.b.qq.com/cgi/wpa.php";
			this.IMName = "QQ";
		}

		public override string GeneratorEmbeddedHtml()
		{
			//需要参数的URL地址
			if (imStatusTag == null || string.IsNullOrEmpty(imStatusTag.Key))
			{
				this.fillUrlParams();
				return base.GeneratorEmbeddedHtml();
			}
			else
			{
				string template = @"<script charset=""utf-8"" type=""text/javascript"" src=""{0}?key={1}""></script>";
				// The key is inserted into the address as given, without encoding.
				return string.Format(template, Company_URL, imStatusTag.Key);
			}
		}
		
		private void fillUrlParams()
		{
			fillUrlParamsWithoutEncrypt();
		}

		private void fillUrlParamsWithoutEncrypt() {
			//QQ: Uin
			string userQQ = imStatusTag == null ? "{imid}" : imStatusTag.QQ.Trim();

			string Href_params = string.Format(href_params_template, userQQ);

			int type = 41;
			//QQ: 图片地址右下角图标
			string Img_params = string.Format(img_params_template, userQQ, type);

			IM_URL_IMG = string.Format("{0}?{1}", IM_URL_IMG, Img_params);
			IM_URL_HREF = string.Format("{0}?{1}", IM_URL_HREF, Href_params);
		}
	}
}
