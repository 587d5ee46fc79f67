/*
 * Lowercase string constants top, middle and bottom for vertical alignment.
 */
namespace Galbenia.Web.Script {
    public static class HtmlVAlign {
		public const string Top = "top";
        public const string Middle = "middle";
        public const string Bottom = "bottom";
	}
}
