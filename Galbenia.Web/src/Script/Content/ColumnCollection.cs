/*
 * Holds a GridView's columns, which are rendered in their stored order.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.Content
{
	public sealed class ColumnCollection : List<CustomColumn>
	{
	}
}
