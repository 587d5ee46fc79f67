/*
 * Section navigator that links to the preceding table-of-contents entry.
 */
namespace Galbenia.Web.Script.Doc
{
	public class PriorSection : SectionNavigator
	{
		protected override Direction GetDirection()
		{
			return Direction.Prior;
		}
	}
}
