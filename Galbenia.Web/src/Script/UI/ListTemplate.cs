/*
 * Checks that the template sits inside a ListView, then runs its body so its DataControl children
 * can register.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// ListView 的项目模板：其中的 DataControl 把自己交给所在的 ListView，由客户端按数据逐项创建。
    /// </summary>
    [ChildType(typeof(DataControl))]
    public class ListTemplate : Tag
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            // This check runs before the body, so a misplaced template writes nothing.
            if (FindAncestorWithType(typeof(ListView)) == null)
            {
                throw new ScriptException("ListTemplate 只能放在 ListView 中");
            }
            InvokeBody(writer);
        }
    }
}
