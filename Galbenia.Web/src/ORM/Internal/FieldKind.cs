namespace Galbenia.Web.ORM.Internal {
    /// <summary>
    /// 实体字段的种类
    /// </summary>
    internal enum FieldKind {
        /// <summary>普通字段</summary>
        Normal,
        /// <summary>主键</summary>
        PrimaryKey,
        /// <summary>一对一关系</summary>
        OneToOne,
        /// <summary>一对多关系</summary>
        OneToMany,
        /// <summary>一对一拷贝</summary>
        OneToOneCopy
    }
}
