/*
 * Builds ORM table metadata for an entity type by reflection and caches it per type. The table
 * name comes from the type name or a TableAttribute. Fields come from the properties of the type
 * and of every interface it implements, and FieldAttribute subclasses mark the primary key and
 * relations. Relations build the related type's metadata recursively through relationCache. That
 * cache is cleared at each top-level build and receives each table before its fields are read, so
 * reference cycles end. Both static dictionaries are touched only under the lock on cache, and
 * only the top-level result is stored in cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Galbenia.Web.ORM.Internal
{
	/// <summary>
	/// 表格元数据缓存器。
	/// </summary>
	internal static class TableMetadataCache
	{
		/// <summary>
		/// 获取数据库表信息。
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public static TableMetadata GetTableMetadata(Type entityType)
		{
			// The second block checks again because another thread may have inserted the type
			// between the two locks.
			TableMetadata result;
			// 先尝试从缓冲中取
			lock (cache)
			{
				if (cache.TryGetValue(entityType, out result)) return result;
			}

			lock (cache)
			{
				// 再尝试从缓冲中取
				if (cache.TryGetValue(entityType, out result))
				{
					return result;
				}

				// 取数据库表的基本信息
				relationCache.Clear();
				result = DoGetTableMetadata(entityType);
				
				// 取数据库表字段信息
				result.InitFieldsCache();

				// 放入 cache 中
				cache.Add(entityType, result); //加到缓冲
			}

			return result;
		}

		private static TableMetadata DoGetTableMetadata(Type entityType)
		{
			TableMetadata result = new TableMetadata();
			result.EntityType = entityType;
			result.Fields = new FieldMetadataCollection();

			string tableName = GetTableName(entityType.Name);

			// 获取 TableAttribute 中的数据库表的信息
			object[] tableAttribs = entityType.GetCustomAttributes(typeof(TableAttribute), true);
			if (tableAttribs.Length > 0)
			{
				var tableAttr = (TableAttribute)tableAttribs[0];
				if (!string.IsNullOrEmpty(tableAttr.TableName))
				{
					// A non-empty TableName overrides the derived name and is lowercased the same
					// way.
					tableName = tableAttr.TableName.ToLower();
				}

				// 获取是否缓存
				result.IsCached = tableAttr.IsCached;
			}
			result.TableName = tableName;

			// The table is registered before its fields are read, so a property pointing back to
			// this type, directly or through a cycle, reuses this same partly built object.
			relationCache.Add(entityType, result);
			{
				// 读取所有属性的关系对象
				InitFieldsInfo(entityType, result);

				Type iFace; // 接口
				// GetProperties on an interface does not return members of its base interfaces.
				// Scanning each implemented interface covers entity types declared as interfaces.
				Type[] ifaces = entityType.GetInterfaces(); 
				for (int i = 0; i < ifaces.Length; i++) // 轮流访问每个接口
				{
					iFace = ifaces[i]; // 取得一个接口

					// 读取所有属性的关系对象
					InitFieldsInfo(iFace, result);
				}
			}

			return result;
		}

		private static string GetTableName(string entityName)
		{
			string result = entityName;
			// "IUser" becomes "user", while "Item" stays "item" because its second letter is
			// lowercase. A lone "I" becomes "i".
			if (entityName[0] == 'I' && entityName.Length >= 2 && char.IsUpper(entityName[1]))
			{
				result = entityName.Substring(1);
			}

			return result.ToLower();
		}

		private static void InitFieldsInfo(Type entityType, TableMetadata tableMetaData)
		{
			// 取得所有属性
			PropertyInfo[] pis = entityType.GetProperties();
			foreach (PropertyInfo pi in pis) // 访问每个属性
			{
				// 取属性名中取得字段名称， 默认是属性名的全小写
				string propName = pi.Name;
				string fieldName = propName.ToLower();
				FieldKind fieldKind = FieldKind.Normal;

				// 是否有自定义的特性
				object[] attribs = pi.GetCustomAttributes(typeof(FieldAttribute), true);
				FieldAttribute fieldAttr = null;
				if (attribs.Length > 0) // 有自定义的特性
				{
					// 有字段属性
					fieldAttr = (FieldAttribute)attribs[0];

					// 主关键字
					var pkAttr = fieldAttr as PrimaryKeyAttribute;
					if (pkAttr != null)
					{
						// 是主关键字
						fieldKind = FieldKind.PrimaryKey;
					}

					// 一对一关系
					var oneToOneAttr = fieldAttr as OneToOneAttribute;
					if (oneToOneAttr != null)
					{
						// 是一对一关系
						fieldKind = FieldKind.OneToOne;
					}

					// 一对多关系
					var oneToManyAttr = fieldAttr as OneToManyAttribute;
					if (oneToManyAttr != null)
					{
						fieldKind = FieldKind.OneToMany;
					}

					// 一对一拷贝
					var oneToOneCopyAttr = fieldAttr as OneToOneCopyAttribute;
					if (oneToOneCopyAttr != null)
					{
						fieldKind = FieldKind.OneToOneCopy;
					}

					// 是否有字段名
					if (!string.IsNullOrEmpty(fieldAttr.FieldName))
					{
						fieldName = fieldAttr.FieldName.ToLower();
					}
				}

				var info = new FieldMetadata();
				info.FieldName = fieldName;
				info.PropertyName = propName;
				info.PropertyType = pi.PropertyType;
				info.FieldKind = fieldKind;
				// 加入到集合中
				tableMetaData.Fields.Add(info);

				if (fieldAttr is DbIgnoreAttribute)
				{
					info.IsDbIgnore = true;
				}
				if (fieldKind == FieldKind.PrimaryKey)
				{
					// A second primary key throws, including one found while scanning an
					// interface.
					if (tableMetaData.PrimaryKeyField != null)
					{
						throw new InvalidOperationException(string.Format("表 {0} 不能设多个主关键字",
																		tableMetaData.TableName));
					}
					// 是否采用集成键生成器
					info.IsCuid = ((PrimaryKeyAttribute) fieldAttr).IsCuid;

					tableMetaData.PrimaryKeyField = info;
				}
				else if (fieldKind == FieldKind.OneToOne) // 一对一关系
				{
					InitFieldMetadataForeignProperty(info, pi.PropertyType, ((OneToOneAttribute)fieldAttr).ForeignKey );
				}
				else if (fieldKind == FieldKind.OneToMany) // 一对多关系
				{
					// The related entity is the first generic argument, so List<OrderItem> maps to
					// OrderItem.
					if (pi.PropertyType.IsGenericType)
					{
						Type[] args = pi.PropertyType.GetGenericArguments();
						InitFieldMetadataForeignProperty(info, args[0], ((OneToManyAttribute)fieldAttr).DetailKey);
					}
					else
					{
						throw new InvalidOperationException(string.Format("属性 {0}.{1} 为一对多关系，类型要求是泛型", entityType.Name, pi.Name));
					}
				}
				else if (fieldKind == FieldKind.OneToOneCopy) // 一对一拷贝
				{
					// 属性拷贝
					info.CopyFieldName = ((OneToOneCopyAttribute)fieldAttr).CopyFieldName.ToLower();
					// 外键属性
					InitFieldMetadataForeignProperty(info, ((OneToOneCopyAttribute)fieldAttr).ForeignType, ((OneToOneCopyAttribute)fieldAttr).ForeignKey);
				}
			}
		}

		/// <summary>
		/// 初始化领域对象的外关系
		/// </summary>
		/// <param name="fieldMetadata"></param>
		/// <param name="type"></param>
		/// <param name="key"></param>
		private static void InitFieldMetadataForeignProperty(FieldMetadata fieldMetadata, Type type,
															string key)
		{
			// 外部引用的实体对象
			TableMetadata foreignEntityMetadata;

			// 先尝试从缓冲中取得另一方的实体对象
			if (!relationCache.TryGetValue(type, out foreignEntityMetadata))
			{
				// A type not yet seen in this build is built here. This can recurse through its
				// own relations.
				foreignEntityMetadata = DoGetTableMetadata(type);
			}
			// 初始化另一方的字段
			foreignEntityMetadata.InitFieldsCache();

			fieldMetadata.ForeignTable = foreignEntityMetadata;
			// A key names a property of the related type. Without one, the related table must have
			// a primary key, which is then used.
			if (!string.IsNullOrEmpty(key))
			{
				fieldMetadata.ForeignField = fieldMetadata.ForeignTable.GetFieldByPropertyName(key);
			}
			else // 没有设置关键字则取得主关键字
			{
				// 检查是否有主关键字
				fieldMetadata.ForeignTable.MustHavePrimaryKey();

				fieldMetadata.ForeignField = fieldMetadata.ForeignTable.PrimaryKeyField;
			}
		}

		/// <summary>
		/// The cache dictionary also serves as the lock object for both dictionaries.
		/// </summary>
		private static IDictionary<Type, TableMetadata> cache = new Dictionary<Type, TableMetadata>();
		// 专门用做处理关系的缓冲
		private static IDictionary<Type, TableMetadata> relationCache = new Dictionary<Type, TableMetadata>();
	}
}
