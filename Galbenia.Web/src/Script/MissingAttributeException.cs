namespace Galbenia.Web.Script
{
	/// <summary>
	/// 标记缺少必需的属性，例如 new MissingAttributeException("DataField") 的消息为“缺少属性 DataField”。
	/// </summary>
	public class MissingAttributeException : ScriptTagException
	{
		private readonly string attributeName;

		public MissingAttributeException(string attributeName)
			: base(string.Format("缺少属性 {0}", attributeName))
		{
			this.attributeName = attributeName;
		}

		/// <summary>
		/// 缺少的属性名（可能是“A 或 B”形式的说明）
		/// </summary>
		public string AttributeName
		{
			get { return attributeName; }
		}
	}
}
