using System;
namespace Galbenia.Web.Script.Internal {
    /// <summary>
    /// DataTable 扩展属性
    /// </summary>
    [Serializable]
	public sealed class _DataTableInfo {
        ///<summary>
        ///排序字符串
        ///</summary>
        public string Sort;

        ///<summary>
        ///过滤字符串
        ///</summary>
        public string RowFilter;

        ///<summary>
        ///翻分块，值为 0，则表示不翻分
        ///</summary>
        public int ChunkCount;
	}
}
