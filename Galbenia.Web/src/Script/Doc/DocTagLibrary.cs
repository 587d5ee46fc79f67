/*
 * Tag library for documentation pages that maps tag names to tag types in its constructor. Each
 * tag is registered under its class name, except DocTag, which is registered under the name Doc.
 */
namespace Galbenia.Web.Script.Doc
{
	public class DocTagLibrary : TagLibrary
	{
		public DocTagLibrary()
		{
			// The explicit name makes the markup tag Doc instead of the class name DocTag.
			RegisterTag("Doc", typeof(DocTag));
			// The one-argument overload uses Type.Name, so markup names match class names exactly,
			// for example Title1 or CSharp.
			RegisterTag(typeof(ContentPlaceHolder));
			RegisterTag(typeof(Content));
			RegisterTag(typeof(Style));
			RegisterTag(typeof(Comment));
			RegisterTag(typeof(Title));
			RegisterTag(typeof(Chapter));
			RegisterTag(typeof(Section));
			RegisterTag(typeof(PriorSection));
			RegisterTag(typeof(NextSection));
            RegisterTag(typeof(Question));
            RegisterTag(typeof(Answer));
			RegisterTag(typeof(P));
			RegisterTag(typeof(Div));
			RegisterTag(typeof(Br));
			RegisterTag(typeof(B));
			RegisterTag(typeof(A));
			RegisterTag(typeof(Img));
			RegisterTag(typeof(Ul));
			RegisterTag(typeof(Ol));
			RegisterTag(typeof(Li));
			RegisterTag(typeof(Table));
			RegisterTag(typeof(Tr));
			RegisterTag(typeof(Td));
			RegisterTag(typeof(Title1));
			RegisterTag(typeof(Para));
			RegisterTag(typeof(CodeTable));
			RegisterTag(typeof(CodeHeader));
			RegisterTag(typeof(CodeRow));
			RegisterTag(typeof(CodeCell));
			RegisterTag(typeof(Html));
			RegisterTag(typeof(Xml));
			RegisterTag(typeof(Gspx));
			RegisterTag(typeof(CSharp));
			RegisterTag(typeof(Tsql));
			RegisterTag(typeof(JavaScript));
		}
	}
}
