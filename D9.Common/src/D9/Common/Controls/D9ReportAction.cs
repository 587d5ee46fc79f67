using Galbenia.Web.Script.Actions;

namespace D9.Common.Controls
{
    /// <summary>
    /// D9 的报表打印动作（打印按钮中的 Action 标签）
    /// </summary>
    public class D9ReportAction : Report
    {
    }
}
