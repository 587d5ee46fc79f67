using Galbenia.Web.Script.UI;

namespace D9.Common.Controls
{
    /// <summary>
    /// 延迟加载的树：子节点在展开时由页面的 WebMethod（LoadMethod）载入
    /// </summary>
    public class DelayTreeView : LazyTree
    {
    }
}
