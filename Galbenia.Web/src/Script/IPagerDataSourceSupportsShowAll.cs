namespace Galbenia.Web.Script {
	/// <summary>
    /// 标记接口：数据源接受 GetItemList(0, -1)，即一次取出全部行（导出、显示全部时使用）。
	/// </summary>
	public interface IPagerDataSourceSupportsShowAll {
	}
}
