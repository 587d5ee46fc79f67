/*
 * Wraps an `XmlNode`, copying its name and its attributes into a dictionary keyed "@" plus the
 * attribute name. Each attribute value is stored as a bool if it parses as one, else as an int,
 * else as the original string. The constructor leaves `Value` unset and `Childs` empty, so both
 * are filled by callers.
 */
using System.Collections.Generic;
using System.Xml;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// 层次结构，用于获取Xml的NameValue
	/// </summary>
	public class XmlItem
	{
		private XmlNode node;
		private string _Name;
		private string _Value;
		private Dictionary<string, object> _Attributes;
		private List<XmlItem> _SubItem;

		public XmlItem(XmlNode node)
		{
			this.node = node;
			this.Name = node.Name;
			// The dictionary must exist before `BindAttribute` adds to it.
			this.Attributes = new Dictionary<string, object>();
			this.Childs = new List<XmlItem>();
			BindAttribute(node.Attributes);
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		//暂时field以 '@+name'表示
		public Dictionary<string, object> Attributes
		{
			get { return _Attributes; }
			private set { _Attributes = value; }
		}

		public List<XmlItem> Childs
		{
			get { return _SubItem; }
			set { _SubItem = value; }
		}

		private void BindAttribute(XmlAttributeCollection attributes)
		{
			// `XmlNode.Attributes` is null for nodes that are not elements, such as text.
			if (attributes == null)
			{
				return;
			}
			bool result;
			int intReuslt;
			foreach (XmlAttribute var in attributes)
			{
				// Bool is tried first. Examples: "True" becomes bool true, "1" becomes int 1 (not
				// a bool), and "4.2", "abc" or a number too large for an int stay strings.
				if (bool.TryParse(var.Value.ToString(), out result))
				{
					this.Attributes.Add(string.Format("@{0}", var.Name), result);
				}
				else
				{
					if (int.TryParse(var.Value.ToString(), out intReuslt))
					{
						this.Attributes.Add(string.Format("@{0}", var.Name), intReuslt);
					}
					else
					{
						this.Attributes.Add(string.Format("@{0}", var.Name), var.Value);
					}
				}
			}
		}
	}
}
