/*
 * Gives CodeFormat the T-SQL keyword list and the patterns for comments and strings, and turns off
 * case sensitivity, so SELECT and select highlight alike.
 */
namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>格式化 T-SQL 代码文本</summary>
    internal class TsqlFormat : CodeFormat {
        protected override string Keywords {
            get { return
"select from where and or not in is null like between exists insert into values update set delete "+
"create alter drop table view procedure proc function trigger index as begin end if else while return "+
"declare exec execute case when then order by group having union all distinct top join inner left right "+
"outer on with nolock int bigint varchar nvarchar char nchar decimal numeric datetime bit money"; }
        }

        protected override string CommentRegEx {
            // The lookahead ends a -- comment before the line break, which leaves the newline
            // outside the span.
            get { return @"/\*.*?\*/|--.*?(?=\r|\n|$)"; }
        }

        protected override string StringRegEx {
            // A doubled quote stays inside the string, so 'it''s' is one match. The optional N
            // covers Unicode literals.
            get { return @"N?'(?:''|[^'])*'"; }
        }

        public override bool CaseSensitive {
            get { return false; }
        }
    }
}
