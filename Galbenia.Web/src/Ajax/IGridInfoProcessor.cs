using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 处理客户端送来的表格信息（按配置 GUID）；返回 null 表示不回送该表格的信息。
    /// </summary>
    internal interface IGridInfoProcessor
    {
        IHashObject ProcessGridInfo(IHashObject gridInfo);
    }
}
