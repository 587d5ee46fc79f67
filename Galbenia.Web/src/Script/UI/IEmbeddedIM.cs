/*
 * Internal contract that returns an IM name and its embedded HTML string.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
	/// 实现嵌入IM控件接口
    /// </summary>
    internal interface IEmbeddedIM {
        string IMName { get; }
        string GeneratorEmbeddedHtml();
    }
}
