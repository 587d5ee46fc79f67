/*
 * Builds, for one entity type, a case-insensitive map from database field name to the public
 * property or field behind it, plus the table name and the list of field names not marked
 * DbIgnore. EntityMetadataCache keeps one instance per type under a lock, so the constructor's
 * reflection runs at most once per type. Later callers share that instance and its lists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace Galbenia.Web.Entity.Internal
{
    /// <summary>
    /// 实体类的表名与字段：表名取自 EntityClassAttribute，字段为可读写的公共属性与公共字段，
    /// 标有 [DbIgnore] 的不作为数据库字段。字段名不区分大小写。
    /// </summary>
    internal sealed class EntityMetadata
    {
        private readonly Type entityType;
        private readonly string tableName;
        private readonly List<string> dbFieldNames = new List<string>();
        private readonly Dictionary<string, PropertyMetadata> properties = new Dictionary<string, PropertyMetadata>(StringComparer.OrdinalIgnoreCase);

        public EntityMetadata(Type entityType)
        {
            this.entityType = entityType;
            EntityClassAttribute entityClass = (EntityClassAttribute)Attribute.GetCustomAttribute(entityType, typeof(EntityClassAttribute), true);
            this.tableName = entityClass != null ? entityClass.TableName : null;

            // Properties are scanned before fields, so when a property and a field map to the same
            // name (ignoring case) the property wins, because Add drops later duplicates.
            foreach (PropertyInfo pi in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped since they take arguments and cannot be filled from one
                // column.
                if (pi.GetIndexParameters().Length > 0)
                    continue;
                Add(new PropertyMetadata { FieldName = GetFieldName(pi, pi.Name), PropertyInfo = pi, IsDbIgnore = pi.IsDefined(typeof(DbIgnoreAttribute), true) });
            }
            foreach (FieldInfo fi in entityType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Read-only fields are skipped, but properties are kept whatever their setter, so
                // callers such as ToEntity must check CanWrite.
                if (fi.IsInitOnly)
                    continue;
                Add(new PropertyMetadata { FieldName = GetFieldName(fi, fi.Name), FieldInfo = fi, IsDbIgnore = fi.IsDefined(typeof(DbIgnoreAttribute), true) });
            }
        }

        private static string GetFieldName(MemberInfo member, string defaultName)
        {
            FieldAttribute field = (FieldAttribute)Attribute.GetCustomAttribute(member, typeof(FieldAttribute), true);
            // A FieldAttribute with a null or empty FieldName falls back to the member's own name,
            // so a property UserName without the attribute maps to "UserName".
            return field != null && !string.IsNullOrEmpty(field.FieldName) ? field.FieldName : defaultName;
        }

        private void Add(PropertyMetadata meta)
        {
            if (properties.ContainsKey(meta.FieldName))
                return;
            properties.Add(meta.FieldName, meta);
            // DbIgnore members stay in the lookup map, so they can still be filled from query
            // columns, but they are left out of DbFieldNames.
            if (!meta.IsDbIgnore)
                dbFieldNames.Add(meta.FieldName);
        }

        public Type EntityType
        {
            get { return entityType; }
        }

        public string TableName
        {
            get { return tableName; }
        }

        /// <summary>
        /// 数据库字段名（按声明顺序）。
        /// </summary>
        public List<string> DbFieldNames
        {
            // The list returned is the cached instance's own, not a copy. Properties come before
            // fields, each in the order reflection returned them.
            get { return dbFieldNames; }
        }

        public PropertyMetadata GetPropertyMeta(string fieldName)
        {
            PropertyMetadata meta;
            if (!properties.TryGetValue(fieldName, out meta))
                throw new InvalidOperationException(string.Format("{0} 中没有字段“{1}”", entityType.FullName, fieldName));
            return meta;
        }

        public bool TryGetPropertyMeta(string fieldName, out PropertyMetadata meta)
        {
            return properties.TryGetValue(fieldName, out meta);
        }
    }

    /// <summary>
    /// 每个实体类型的元数据只建立一次。
    /// </summary>
    internal static class EntityMetadataCache
    {
        private static readonly Dictionary<Type, EntityMetadata> cache = new Dictionary<Type, EntityMetadata>();

        public static EntityMetadata GetEntityMetadata(Type entityType)
        {
            // The lookup and the insert happen under one lock, so two threads asking for a new
            // type never both add it; entries are never removed.
            lock (cache)
            {
                EntityMetadata result;
                if (!cache.TryGetValue(entityType, out result))
                {
                    result = new EntityMetadata(entityType);
                    cache.Add(entityType, result);
                }
                return result;
            }
        }
    }
}
