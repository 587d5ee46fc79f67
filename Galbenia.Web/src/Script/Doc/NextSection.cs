/*
 * Section navigator that links to the following table-of-contents entry.
 */
namespace Galbenia.Web.Script.Doc
{
	public class NextSection : SectionNavigator
	{
		protected override Direction GetDirection()
		{
			return Direction.Next;
		}
	}
}
