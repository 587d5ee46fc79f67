/*
 * Turns a DataTable into a List<T>, one new T per row. When T is a string-keyed dictionary, each
 * row's columns go in as entries. Otherwise each column is matched to a writable public property
 * and SetValue converts the cell to that property's type. SetValue is private and only used by
 * ToList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace D9.Common.StType
{
    /// <summary>
    /// 查询结果转成强类型列表的扩展方法
    /// </summary>
    public static class DataTableExtensions
    {
        /// <summary>
        /// 每行一个 T：T 是字典（如 HashObject 派生的模型）时放入该行的全部列，
        /// 否则按列名（不分大小写）给同名可写属性赋值；DBNull 记为 null（值类型属性不赋值）。
        /// </summary>
        public static List<T> ToList<T>(this DataTable table) where T : new()
        {
            List<T> list = new List<T>();
            // A null table gives an empty list rather than null, so callers can loop over the
            // result without checking it.
            if (table == null)
            {
                return list;
            }
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                // This is non-null only when T implements IDictionary<string, object>. In that
                // case the property matching below is skipped.
                IDictionary<string, object> values = item as IDictionary<string, object>;
                foreach (DataColumn column in table.Columns)
                {
                    // DBNull becomes null. A dictionary T then holds null for the column, and
                    // SetValue treats null as "clear or leave alone".
                    object value = row[column] is DBNull ? null : row[column];
                    if (values != null)
                    {
                        values[column.ColumnName] = value;
                        continue;
                    }
                    foreach (PropertyInfo property in properties)
                    {
                        // Indexers are skipped, and names are compared ignoring case. A column
                        // "custname" therefore fills a property CustName. The break stops at the
                        // first property that matches.
                        if (property.CanWrite && property.GetIndexParameters().Length == 0
                            && string.Equals(property.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase))
                        {
                            SetValue(item, property, value);
                            break;
                        }
                    }
                }
                list.Add(item);
            }
            return list;
        }

        private static void SetValue(object item, PropertyInfo property, object value)
        {
            // For int? this is int, so a cell is converted to int before being stored in the
            // nullable property.
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value == null)
            {
                // Null is stored only in reference-type or Nullable<> properties. A plain int
                // property keeps the value new T() gave it.
                if (!property.PropertyType.IsValueType || type != property.PropertyType)
                {
                    property.SetValue(item, null, null);
                }
                return;
            }
            // A cell that already has the target type is stored as is; any other cell goes through
            // Convert.ChangeType. For example, a long cell 5 becomes int 5, and a decimal 3.7
            // stored into an int property becomes 4.
            property.SetValue(item, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type), null);
        }
    }
}
