namespace Galbenia.Web.Script {
	/// <summary>
    /// 标记接口：列扩展信息随每一页数据返回，而不只在第一次查询时返回。
	/// </summary>
	public interface IPagerDataColumnExpandOnEveryPage {
	}
}
