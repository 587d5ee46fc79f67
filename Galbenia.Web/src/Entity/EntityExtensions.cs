/*
 * Fills new entity objects from DataRow values. The entity type's cached metadata maps each column
 * name, ignoring case, to a public property or field, and each value is converted to that member's
 * type before it is assigned. ToEntities repeats ToEntity for every row of a table, in row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Entity.Internal;

namespace Galbenia.Web.Entity
{
    /// <summary>
    /// 把查询结果的行填入实体对象：列名与实体的字段名（不区分大小写）对应，没有对应字段的列忽略。
    /// </summary>
    public static class EntityExtensions
    {
        public static T ToEntity<T>(this DataRow row) where T : class, new()
        {
            if (row == null)
                throw new ArgumentNullException("row");
            EntityMetadata meta = EntityMetadataCache.GetEntityMetadata(typeof(T));
            T entity = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyMetadata property;
                // Columns with no matching member are skipped, so extra query columns are harmless
                // and unmatched members keep whatever the parameterless constructor set.
                if (!meta.TryGetPropertyMeta(column.ColumnName, out property))
                    continue;
                object value = row[column];
                if (property.PropertyInfo != null)
                {
                    // A property without a setter is left untouched rather than failing.
                    if (property.PropertyInfo.CanWrite)
                        property.PropertyInfo.SetValue(entity, ObjectConverter.ConvertObjectToType(value, property.PropertyInfo.PropertyType, null, column.ColumnName), null);
                }
                else
                {
                    property.FieldInfo.SetValue(entity, ObjectConverter.ConvertObjectToType(value, property.FieldInfo.FieldType, null, column.ColumnName));
                }
            }
            return entity;
        }

        public static IList<T> ToEntities<T>(this DataTable table) where T : class, new()
        {
            List<T> result = new List<T>();
            // A null table yields an empty list, never null.
            if (table == null)
                return result;
            foreach (DataRow row in table.Rows)
                result.Add(row.ToEntity<T>());
            return result;
        }
    }
}
