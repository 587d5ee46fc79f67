/*
 * Implements a tag that signals a break by throwing BreakException, either always or only when its
 * Test expression evaluates true. It can also record that decision in a context variable.
 */
using System.Web.UI;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// Break 标签使用来跳出 ForEach 和 While 标签循环的。
    /// 如果 Test 属性存在，真假值由它决定；否则是总是返回 TRUE
    /// </summary>
    public class BreakTag : Tag
    {
        private IExpression test;
        private string var;

        public override void DoTag(HtmlTextWriter writer)
        {
            bool shouldBreak = false;
            if (test == null || test.EvaluateAsBool(context))
            {
                shouldBreak = true;
            }
            // Var is written before the throw, so it holds "True" or "False" even when the tag
            // breaks.
            if (var != null)
            {
                context[var] = shouldBreak.ToString();
            }
            if (shouldBreak)
            {
                throw new BreakException();
            }
        }

        public IExpression Test
        {
            get { return test; }
            set { test = value; }
        }

        public string Var
        {
            get { return var; }
            set { var = value; }
        }
    }
}
