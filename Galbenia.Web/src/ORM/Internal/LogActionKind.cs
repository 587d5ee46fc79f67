/*
 * Kinds of pending entity operations. The three delete kinds differ in where the delete takes its
 * key from.
 */
namespace Galbenia.Web.ORM.Internal {
    /// <summary>
    /// 待提交的实体操作种类
    /// </summary>
    internal enum LogActionKind {
        Insert,
        Update,
        /// <summary>按实体的主键值删除</summary>
        Delete,
        /// <summary>按给定的主键值删除</summary>
        DeleteByKeyValue,
        /// <summary>按外键字段删除全部明细</summary>
        DeleteDetail
    }
}
