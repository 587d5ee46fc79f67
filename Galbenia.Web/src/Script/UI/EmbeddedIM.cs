/*
 * Base for IM embedders. Subclasses set `IM_URL_HREF`, `IM_URL_IMG` and `IMName`.
 * `GeneratorEmbeddedHtml` fills a template with the link as {0}, the image as {1} and the hint as
 * {2}, which is used for both the alt and title text.
 */
namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 嵌入IM基类
	/// </summary>
	class EmbeddedIM : IEmbeddedIM
	{	
		protected IMStatusTag imStatusTag;
		/// <summary>
		/// IM连接地址
		/// </summary>
		protected string IM_URL_HREF {get;set;}
		/// <summary>
		/// 资源图片地址
		/// </summary>
		protected string IM_URL_IMG {get;set;}
		/// <summary>
		/// IM类型名：必填属性
		/// </summary>
		public string IMName {get;protected set;}
		/// <summary>
		/// 链接地址添加Link标签
		/// </summary>
		protected bool needLinkTag = true;

		public EmbeddedIM(IMStatusTag imStatusTag) {
			this.imStatusTag = imStatusTag;
		}
		/// <summary>
		/// 生成Html
		/// </summary>
		public virtual string GeneratorEmbeddedHtml()
		{
			// With no tag the hint stays as the literal "{hint}". An empty href makes the template
			// "", so the result is "".
			return string.Format(this.generatorHtmlTemplate(), this.IM_URL_HREF, this.IM_URL_IMG, imStatusTag == null ? "{hint}" : imStatusTag.Hint);
		}
		/// <summary>
		/// 生成Html模板
		/// </summary>
		private string generatorHtmlTemplate() {
			if (string.IsNullOrEmpty(IM_URL_HREF))return string.Empty;
			string template = "<a target=\"_blank\" href=\"{0}\"><img border=\"0\" src=\"{1}\" alt=\"{2}\" title=\"{2}\"/></a>";

			//NOTICE 客户端IM嵌入标签组件
			if (!needLinkTag)
				template = "<img style=\"CURSOR: pointer\" onclick=\"javascript:window.open('{0}&ref='+document.location, '_blank', 'height=544, width=644,toolbar=no,scrollbars=no,menubar=no,status=no');\"  border=\"0\" SRC=\"{1}\" alt=\"{2}\" title=\"{2}\" />";

			return template;
		}
	}
}
