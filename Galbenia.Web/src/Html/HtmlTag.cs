/*
 * Base for tags that hold attributes and child tags. Render writes the start tag with its stored
 * attributes, then calls the subclass's DoEndRender, which decides whether children, text and a
 * closing tag follow. Attributes and children are kept in collections created on first use. The
 * string indexer is the path through which CssClass, Hint, Style and subclass properties read and
 * write attributes.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{
	/// <summary>可接受子节点的Html标签</summary>
	public abstract class HtmlTag : AbstractHtmlTag
	{
		private string tagName;
		private IDictionary<string, string> attributes;
		private IList<HtmlTag> childNodes;
		
		protected HtmlTag(string tagName)
		{
			this.tagName = tagName;
		}
		/// <summary>标签属性集合</summary>
		protected IDictionary<string, string> Attributes
		{
			get
			{
				// Created on first access. WriterAttributes checks the field directly, so a tag
				// with no attributes never allocates the dictionary.
				if(attributes == null) attributes = new Dictionary<string, string>();
				return attributes;
			}
		}
		
		/// <summary>添加子节点</summary>
		/// <param name="tag">子HTML标签</param>
		/// <returns>添加子节点后的标签(即this)</returns>
		public HtmlTag AppendChild(HtmlTag tag)
		{
			if(childNodes == null) childNodes = new List<HtmlTag>();
			childNodes.Add(tag);
			// Returning this allows chained calls: div.AppendChild(a).AppendChild(b) adds both
			// tags to div.
			return this;
		}
		
		public override void Render(HtmlTextWriter writer)
		{
			DoBeginRender(writer);
			DoEndRender(writer);
		}
		
		protected void RenderChildNodes(HtmlTextWriter writer)
		{
			if(childNodes != null) foreach(HtmlTag child in childNodes) child.Render(writer);
		}
		
		#region 内部函数
		/// <summary>写开始标签</summary>
		public void DoBeginRender(HtmlTextWriter writer)
		{
			writer.WriteBeginTag(tagName);
			WriterAttributes(writer);
		}
		/// <summary>输出结束标签及内容</summary>
		public abstract void DoEndRender(HtmlTextWriter writer);
		#endregion
		
		#region 常用属性
		/// <summary>获取或设置指定名称的属性</summary>
		public string this[string attributeName]
		{
			get { return Attributes[attributeName]; }
			// Null or empty values are ignored, so an attribute cannot be cleared this way.
			// Reading a name that was never set throws KeyNotFoundException from the dictionary.
			set { if(!string.IsNullOrEmpty(value)) Attributes[attributeName] = value; }
		}
		/// <summary>获取指定属性(并转型为int)</summary>
		protected int GetInt(string attributeName)
		{
			// int.Parse throws when the attribute is missing or not numeric.
			return int.Parse(this[attributeName]);
		}
		/// <summary>设置一个为整数值的属性</summary>
		protected void SetInt(string attributeName, int value)
		{
			this[attributeName] = value.ToString();
		}
		/// <summary>获取或设置css样式名称</summary>
		/// <value>The class CSS.</value>
		public string CssClass
		{
			get { return this["class"]; }
			set { this["class"] = value; }
		}
		/// <summary>获取或设置属性提示</summary>
		public string Hint
		{
			get { return this["title"]; }
			set { this["title"] = value; }
		}
		/// <summary>获取或设置内联CSS属性值</summary>
		public string Style
		{
			get { return this["style"]; }
			set { this["style"] = value; }
		}
		#endregion
		
		#region 内部函数
		protected void WriterAttributes(HtmlTextWriter writer)
		{
			// Attributes are written in the dictionary's enumeration order.
			if(attributes != null) foreach(KeyValuePair<string, string> pair in attributes)
			{
				writer.WriteAttribute(pair.Key, pair.Value);
			}
		}
		#endregion
	}
}
