using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据源在查询前取得表格信息与用户保存的表格配置（两者都可能为 null）。
    /// </summary>
    public interface IPagerDataSourceGridConfig
    {
        void DoGridConfig(IHashObject gridInfo, GridConfigData gridConfig);
    }
}
