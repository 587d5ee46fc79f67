/*
 * Describes how one entity type maps to a table: its name, fields, primary key and caching flag.
 * It also keeps two lookup dictionaries, one keyed by lower-cased property name and one by exact
 * column name. Both are filled by InitFieldsCache, so it must run after Fields is assigned and
 * before any lookup; until then, lookups find nothing.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.ORM.Internal
{
    internal sealed class TableMetadata
    {
        public Type EntityType { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }

        public bool IsCached { get; set; }

        public FieldMetadataCollection Fields { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public FieldMetadata PrimaryKeyField { get; set; }

        /// <summary>
        /// 初始化字段缓存
        /// </summary>
        internal void InitFieldsCache()
        {
            // Both caches are cleared first, so calling this again after Fields changes leaves no
            // stale entries. When names are duplicated, the later field wins.
            fieldsCacheByPropertyName.Clear();
            foreach (FieldMetadata field in Fields)
            {
                // Property names are stored lower-cased, which makes property lookups
                // case-insensitive. Column names below keep their exact case.
                fieldsCacheByPropertyName[field.PropertyName.ToLower()] = field;
            }
            fieldsCacheByFieldName.Clear();
            foreach (FieldMetadata field in Fields)
            {
                fieldsCacheByFieldName[field.FieldName]=field;
            }
        }

        /// <summary>
        /// 根据外建实体类型，获取字段
        /// </summary>
        public FieldMetadata[] GetFieldsByForeignEntityType(Type type)
        {
            // Matches by exact type equality on each field's foreign table and returns an empty
            // array when no field refers to the type.
            List<FieldMetadata> list = new List<FieldMetadata>();
            foreach (FieldMetadata field in Fields)
            {
                TableMetadata ft = field.ForeignTable;
                if (ft != null && ft.EntityType == type)
                {
                    list.Add(field);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 根据属性名获取字段
        /// </summary>
        public FieldMetadata GetFieldByPropertyName(string propertyName)
        {
            FieldMetadata field;
            // Lower-cases the argument to match the cache keys, and throws
            // InvalidOperationException naming the table and property when it is missing.
            if (!fieldsCacheByPropertyName.TryGetValue(propertyName.ToLower(), out field))
            {
                throw new InvalidOperationException(string.Format("找不到表 {0} 中的属性 {1}", TableName, propertyName));
            }
            return field;
        }

        public bool TryGetFieldByFieldName(string fieldName,out FieldMetadata field)
        {
            return fieldsCacheByFieldName.TryGetValue(fieldName,out field);
        }

        /// <summary>
        /// Does not lower-case the name, so callers must pass it already lower-cased or the lookup
        /// misses.
        /// </summary>
        public bool TryGetFieldByPropertyName(string lowerPropertyName, out FieldMetadata field)
        {
            return fieldsCacheByPropertyName.TryGetValue(lowerPropertyName, out field);
        }
        /// <summary>
        /// Throws ORMException when no primary key field is set, and returns normally otherwise.
        /// </summary>
        public void MustHavePrimaryKey()
        {
            if (PrimaryKeyField == null)
            {
                throw new ORMException(EntityType.Name + " 没有定义主关键字");
            }
        }

        private IDictionary<string, FieldMetadata> fieldsCacheByPropertyName = new Dictionary<string, FieldMetadata>();
        private IDictionary<string, FieldMetadata> fieldsCacheByFieldName = new Dictionary<string, FieldMetadata>();
    }
}
