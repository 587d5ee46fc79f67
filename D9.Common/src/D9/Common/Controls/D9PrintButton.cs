using Galbenia.Web.Script.UI;

namespace D9.Common.Controls
{
    /// <summary>
    /// D9 的打印按钮：其中的 Action（D9ReportAction）说明打印的报表
    /// </summary>
    public class D9PrintButton : PrintButton
    {
    }
}
