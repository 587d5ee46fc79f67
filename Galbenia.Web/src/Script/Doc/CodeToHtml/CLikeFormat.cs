/*
 * Supplies the regular expressions for comments and string literals that C-like languages share;
 * subclasses add the keyword and preprocessor lists.
 */
namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>清理和格式化 C-like 代码（C#、Java等）</summary>
    abstract internal class CLikeFormat : CodeFormat {
        /// <summary>比较表达式</summary>
        protected override string CommentRegEx {
            get { return @"/\*.*?\*/|//.*?(?=\r|\n)"; }
        }
        /// <summary>比较表达式</summary>
        protected override string StringRegEx {
            get { return "@?\"\"|@?\".*?(?!\\\\).\"|''|'.*?(?!\\\\).'"; }
        }
    }
}
