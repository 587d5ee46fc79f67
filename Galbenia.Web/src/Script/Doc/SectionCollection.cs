/*
 * Ordered list of table-of-contents entries kept in the script context under cContextSectionList;
 * Section tags fill it and the section navigators read it.
 */
namespace Galbenia.Web.Script.Doc
{
	using System.Collections.Generic;
	using Galbenia.Common;
	using Galbenia.Web.Script.Internal;

	internal class SectionCollection : List<SectionItem>
	{
		internal const string cContextSectionList = "__SectionList";

		/// <summary>
		/// Case-insensitive linear search that returns -1 when no entry matches.
		/// </summary>
		internal int IndexOfHref(string href)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (StringUtils.EqualsIgnoreCase(this[i].Href, href))
				{
					return i;
				}
			}
			return -1;
		}

		internal string GetLink(int index, string text)
		{
			SectionItem item = this[index];
			return string.Format("<a href=\"{0}\" title=\"{1}\">{2}</a>", item.Href, item.Text, text);
		}
	}
}
