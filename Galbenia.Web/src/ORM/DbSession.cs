/*
 * Unit of work over a DbHelper. Insert, Update and the Delete methods do not touch the database;
 * they queue LogItems, and Commit replays that queue in order as SQL inside a transaction and then
 * clears it. Reads go straight to the DbHelper, or to the table cache provider, and the rows are
 * wrapped as HashEntity objects that hold this session as their value accessor. Reading a relation
 * property on such an entity calls back into GetValue here, which loads the related row or list
 * and stores it in the entity. Table name overrides from SetTableName affect only commit SQL and
 * are dropped after each Commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Galbenia.Collections;
using Galbenia.Web.ORM.Internal;
using Galbenia.Web.Script;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 一个ORM交互的上下文会话
	/// </summary>
	public class DbSession : IHashEntityValueAccesser
	{
		/// <summary>
		/// Per-session table name overrides keyed by entity type. The dictionary is created on the
		/// first SetTableName call and reset to null after every Commit, so overrides must be set
		/// again before each commit.
		/// </summary>
		private IDictionary<Type, string> tableNames;
		private DbHelper db;
		/// <summary>
		/// Pending write operations, kept in the order they were queued; DoCommit executes them in
		/// that same order.
		/// </summary>
		private LogItemCollection logItems;

		/// <summary>
		/// 初始化类的新实例
		/// </summary>
		/// <param name="db">数据访问逻辑</param>
		public DbSession(DbHelper db)
		{
			if (db == null) throw new ArgumentNullException("db");
			this.db = db;
			this.logItems = new LogItemCollection();
		}

		/// <summary>
		/// Uses the DbHelper from the current context; if that yields null, the chained constructor
		/// throws ArgumentNullException.
		/// </summary>
		internal DbSession()
			: this(DbHelper.GetContextDbHelper())
		{
		}

		/// <summary>
		/// 数据访问逻辑
		/// </summary>
		public DbHelper DbHelper { get { return db; } }

		#region 创建对象，将IHashObject变成HashEntity

		/// <summary>
		/// 创建实体对象
		/// </summary>
		public T Create<T>() where T : IEntity
		{
			return Create<T>(null);
		}

		/// <summary>
		/// 由IHashObject对象中的值创建实体对象
		/// </summary>
		/// <param name="from">值来源</param>
		public T Create<T>(IHashObject from) where T : IEntity
		{
			T entity = ToEntity<T>(from);
			InitCuid(typeof(T), entity);
			return entity;
		}

		/// <summary>
		/// 由IHashObject对象中的值创建实体对象
		/// </summary>
		/// <param name="from">值来源</param>
		internal object Create(Type entityType, IHashObject from)
		{
			object entity = ToEntity(entityType, from);
			InitCuid(entityType, entity);
			return entity;
		}

		/// <summary>
		/// 初始化实体类型的Cuid
		/// </summary>
		private static void InitCuid(Type entityType, object entity)
		{
			TableMetadata table = TableMetadataCache.GetTableMetadata(entityType);
			FieldMetadata id = table.PrimaryKeyField;
			// Only a primary key marked as Cuid gets a generated value, and only when its current
			// value reads as 0, so an id the caller already set is kept. The entity must be a
			// HashEntity or the cast throws.
			if (id != null && id.IsCuid)
			{
				HashEntity e = (HashEntity)entity;
				if (e.GetValue<ulong>(id.FieldName) == 0)
				{
					e[id.FieldName] = DbHelper.NewCuid();
				}
			}
		}

		private T ToEntity<T>(IHashObject from)
			where T : IEntity
		{
			return HashEntity.Create<T>(from, this);
		}

		internal object ToEntity(Type entityType, IHashObject from)
		{
			return HashEntity.Create(entityType, from, this);
		}

		#endregion

		#region 读取数据

		/// <summary>
		/// 按ID查找表中数据
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>如果找到，返回对象实例，否则返回null</returns>
		public T FindById<T>(object id) where T : IEntity
		{
			return FindById<T>(id, false);
		}

		/// <summary>
		/// 按ID查找表中数据
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="useCache">是否使用缓存，useCache=true要求对类型应用 TableMapping(IsCached=true)</param>
		/// <returns>如果找到，返回对象实例，否则返回null</returns>
		public T FindById<T>(object id, bool useCache) where T : IEntity
		{
			TableMetadata table = TableMetadataCache.GetTableMetadata(typeof(T));
			IHashObject from = null;
			// With useCache the type must be marked IsCached or the call throws before any lookup.
			// Without it a SELECT by primary key always runs, even for cached types.
			if (useCache)
			{
				if (!table.IsCached) throw new InvalidOperationException(string.Format("{0} 没有指定 IsCached=true", typeof(T).FullName));
				from = GetCacheRecord(table, id);
			}
			else
			{
				from = SelectFirstRow(table, id);
			}

			if (from == null) return default(T);
			return ToEntity<T>(from);
		}

		private IHashObject SelectFirstRow(TableMetadata table, object id)
		{
			table.MustHavePrimaryKey();
			// The parameter is named "id" to match the @id placeholder that GetSelectSql emits.
			string sql = GetSelectSql(table, table.PrimaryKeyField.FieldName);
			db.AddParameter("id", id);
			return db.SelectFirstRow(sql);
		}

		/// <summary>
		/// Unlike the public FindById, this overload picks cache or database from the table's
		/// IsCached flag; relation loading uses it for related tables.
		/// </summary>
		private object FindById(TableMetadata table, object id)
		{
			IHashObject from = null;
			if (table.IsCached)
			{
				from = GetCacheRecord(table, id);
			}
			else
			{
				from = SelectFirstRow(table, id);
			}

			if (from == null) return null;
			return ToEntity(table.EntityType, from);
		}

		private static IHashObject GetCacheRecord(TableMetadata table, object id)
		{
			// A cached lookup without a configured provider throws; it does not fall back to the
			// database.
			if (Settings.ORMTableCacheProvider == null)
			{
				throw new InvalidOperationException(string.Format("表 {0} 要缓存，但没指定 {1}", table.TableName, "Settings.ORMTableCacheProvider"));
			}
			return Settings.ORMTableCacheProvider.GetRecord(table.TableName, id);
		}

		private static string GetSelectSql(TableMetadata table, string keyField)
		{
			StringBuilder sb = new StringBuilder();
			bool firstField = true;

			// Skips fields marked DbIgnore, plus one-to-many and copied fields. For example,
			// fields Id, Name and Lines (OneToMany) on table Orders with key Id give "select
			// Id,Name from Orders where Id=@id".
			foreach (FieldMetadata field in table.Fields)
			{
				if (field.IsDbIgnore) continue;
				if (field.FieldKind == FieldKind.OneToMany || field.FieldKind == FieldKind.OneToOneCopy) continue;

				if (firstField)
					firstField = false;
				else
					sb.Append(',');
				sb.Append(field.FieldName);
			}

			string sql = "select {1} from {0} where {2}=@id";
			return string.Format(sql, table.TableName, sb.ToString(), keyField);
		}
		#endregion

		#region 日志

		/// <summary>
		/// 执行insert
		/// </summary>
		/// <param name="entity"></param>
		public void Insert(object entity)
		{
			AddLogItem(entity, LogActionKind.Insert);
		}

		/// <summary>
		/// 执行update
		/// </summary>
		/// <param name="entity"></param>
		public void Update(object entity)
		{
			AddLogItem(entity, LogActionKind.Update);
		}

		/// <summary>
		/// 执行delete
		/// </summary>
		/// <param name="entity"></param>
		public void Delete(object entity)
		{
			AddLogItem(entity, LogActionKind.Delete);
		}

		/// <summary>
		/// 按主键删除记录
		/// </summary>
		/// <typeparam name="T">对象类型</typeparam>
		/// <param name="keyValue">关键字的值</param>
		public void Delete<T>(object keyValue)
			where T : IEntity
		{
			// Queues a delete by key value without loading the entity. The primary key requirement
			// is checked now, not at commit.
			LogItem logItem = new LogItem();
			logItem.ActionKind = LogActionKind.DeleteByKeyValue;
			Type type = typeof(T);
			logItem.Table = TableMetadataCache.GetTableMetadata(type);
			logItem.Table.MustHavePrimaryKey();
			logItem.KeyValue = keyValue;
			this.logItems.Add(logItem);
		}

		/// <summary>
		/// 按父键删除记录
		/// </summary>
		/// <typeparam name="TMaster">主对象类型</typeparam>
		/// <typeparam name="TDetail">明细对象类型</typeparam>
		/// <param name="keyValue">关键字的值</param>
		public void DeleteDetail<TMaster, TDetail>(object keyValue)
			where TMaster : IEntity
			where TDetail : IEntity
		{
			// 查找父键
			Type masterType = typeof(TMaster);
			Type detailType = typeof(TDetail);
			TableMetadata masterTable = TableMetadataCache.GetTableMetadata(masterType);
			FieldMetadata[] foreignFields = masterTable.GetFieldsByForeignEntityType(detailType);
			// The master type must have exactly one field whose foreign entity type is TDetail;
			// zero matches, or two or more, throw.
			if (foreignFields.Length == 0)
				throw new InvalidOperationException(string.Format("{0} 中找不到 {1} 类型的明细", masterType.FullName, detailType.FullName));
			if (foreignFields.Length >= 2)
				throw new InvalidOperationException(string.Format("{0} 中找到 {1}个 {2} 类型的明细", masterType.FullName, foreignFields.Length, detailType.FullName));
			// The delete later runs on the detail table, filtered on the column named by that
			// field's ForeignField and equal to keyValue.
			string foreignFieldName = foreignFields[0].ForeignField.FieldName;

			// 添加日志项         
			LogItem logItem = new LogItem();
			logItem.ActionKind = LogActionKind.DeleteDetail;
			logItem.Table = TableMetadataCache.GetTableMetadata(detailType);
			logItem.KeyField = foreignFieldName;
			logItem.KeyValue = keyValue;
			this.logItems.Add(logItem);
		}
		#endregion

		#region 延迟加载
		/// <summary>
		/// 加载实体的主表和子表
		/// </summary>
		public void Load(object entity)
		{
			Load(entity, false);
		}

		/// <summary>
		/// 加载实体的主表和子表
		/// </summary>
		public void Load(object entity, bool cascade)
		{
			DoLoad(entity, cascade);
		}

		private void DoLoad(object entity, bool cascade)
		{
			// A null argument is ignored. A list has each element loaded, and a single object must
			// be a HashEntity.
			if (entity == null) return;

			IList entityList = entity as IList;
			if (entityList == null)
			{
				DoLoadOne(entity, cascade);
			}
			else
			{
				foreach (object e in entityList)
				{
					DoLoadOne(e, cascade);
				}
			}
		}

		private void DoLoadOne(object entity, bool cascade)
		{
			HashEntity hashEntity = (HashEntity)entity;
			Type type = hashEntity.EntityType;
			TableMetadata table = TableMetadataCache.GetTableMetadata(type);
			foreach (FieldMetadata field in table.Fields)
			{
				// Copied fields are always filled; one-to-one and one-to-many relations are
				// followed only when cascade is true.
				if (field.FieldKind == FieldKind.OneToOneCopy)
				{
					GetOneToOneCopyValue(hashEntity, field);
				}
				else if (cascade)
				{
					if (field.FieldKind == FieldKind.OneToOne)
					{
						DoLoad(GetOneToOneValue(hashEntity, field), cascade);
					}
					else if (field.FieldKind == FieldKind.OneToMany)
					{
						// Detail lists are loaded with cascade off, so each detail row gets only
						// its copied fields and its own relations stay lazy.
						DoLoad(GetOneToManyValue(hashEntity, table, field), false);
					}
				}
			}
		}
		#endregion

		#region 提交

		/// <summary>
		/// 提交更新，将更新操作写入数据库
		/// </summary>
		public void Commit()
		{
			try
			{
				// If a transaction is already open, committing or rolling it back is left to
				// whoever opened it. Otherwise Commit opens its own transaction for the whole
				// queue, and any failure rolls it back before the exception is rethrown.
				if (db.HasBegunTransaction)
				{
					DoCommit();  // 已经开始了事务
				}
				else
				{
					db.BeginTransaction();
					try
					{
						DoCommit();
						db.CommitTransaction();
					}
					catch (Exception)
					{
						db.RollbackTransaction();
						throw;
					}
				}
			}
			finally
			{
				// Runs even when the commit fails, so the failed operations are discarded rather
				// than retried by a later Commit.
				logItems.Clear();
				this.tableNames = null;
			}
		}

		private void DoCommit()
		{
			foreach (LogItem logItem in this.logItems)
			{
				TableMetadata table = logItem.Table;
				switch (logItem.ActionKind)
				{
					case LogActionKind.Insert:
						List<string> fieldNames = GetFieldNames(logItem, table);
						db.Insert(GetTableName(table), fieldNames.ToArray(), logItem.Record);
						break;
					case LogActionKind.Update:
						fieldNames = GetFieldNames(logItem, table);
						// Moves the primary key to the front of the field list, so it is always
						// the first name passed to db.Update. For example, [Name, Id, Qty] becomes
						// [Id, Name, Qty].
						string keyField = table.PrimaryKeyField.FieldName;
						fieldNames.Remove(keyField);
						fieldNames.Insert(0, keyField);
						db.Update(GetTableName(table), fieldNames.ToArray(), logItem.Record);
						break;
					case LogActionKind.Delete:
						// The key value is read from the entity at commit time, not at the time
						// Delete was called.
						db.Delete(GetTableName(table), table.PrimaryKeyField.FieldName, logItem.Record[table.PrimaryKeyField.FieldName]);
						break;
					case LogActionKind.DeleteByKeyValue:
						db.Delete(GetTableName(table), table.PrimaryKeyField.FieldName, logItem.KeyValue);
						break;
					case LogActionKind.DeleteDetail:
						db.Delete(GetTableName(table), logItem.KeyField, logItem.KeyValue);
						break;
				}
			}
		}

		private static List<string> GetFieldNames(LogItem logItem, TableMetadata table)
		{
			List<string> fieldNames = new List<string>(logItem.Record.Count);
			foreach (var p in logItem.Record)
			{
				// Nested entities and lists stored in the record are relation data and are not
				// written as columns.
				if (p.Value is HashEntity || p.Value is IList)
				    continue;
				string fieldName = p.Key;
				FieldMetadata field;
				// Keys that match no field name or are marked DbIgnore are skipped, and so are
				// keys that name a OneToOneCopy property.
				if (!table.TryGetFieldByFieldName(fieldName, out field) || field.IsDbIgnore)
				{
				    continue;
				}
				if (table.TryGetFieldByPropertyName(fieldName, out field) && field.FieldKind == FieldKind.OneToOneCopy)
				{
				    continue;
				}
                fieldNames.Add(p.Key);        
			}
			return fieldNames;
		}

		#endregion

		#region 查询，将返回值变成实体


		/// <summary>
		/// 执行一个返回行集的SQL
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="paramValues">要传递到查询的参数和值</param>
		/// <returns></returns>
		public IList<T> Select<T>(string sql, IHashObject paramValues)
			where T : IEntity
		{
			// Each row is wrapped as an entity bound to this session, so relation properties on
			// the results load lazily.
			IHashObjectList fromRows = db.Select(sql, paramValues);
			IList<T> entityList = new List<T>();
			foreach (IHashObject from in fromRows)
			{
				entityList.Add(ToEntity<T>(from));
			}
			return entityList;
		}

		/// <summary>
		/// 执行一个返回行集的SQL
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public IList<T> Select<T>(string sql)
			where T : IEntity
		{
			return Select<T>(sql, null);
		}

		/// <summary>
		/// 添加参数
		/// </summary>
		/// <param name="parameterName">参数名称</param>
		/// <param name="value">值</param>
		public void AddParameter(string parameterName, object value)
		{
			db.AddParameter(parameterName, value);
		}

		/// <summary>
		/// 执行一个返回行集的SQL
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public T SelectFirst<T>(string sql)
			where T : IEntity
		{
			IList<T> entityList = Select<T>(sql);
			// Extra rows are ignored; no rows gives default(T).
			if (entityList.Count > 0)
				return entityList[0];
			return default(T);
		}

		/// <summary>
		/// 执行一个函数，取得单个值
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public T SelectSingle<T>(string sql)
			where T : IEntity
		{
			IList<T> result = Select<T>(sql);
			// Exactly one row is required; 0 rows, or 2 or more, throw with the SQL and the row
			// count in the message.
			if (result.Count != 1)
			{
			    throw new InvalidOperationException(
			        string.Format("执行SQL“{0}”时期待返回一行，现在返回了 {1} 行",
			                      sql,
			                      result.Count));
			}
			return result[0];
		}
		#endregion

		#region 实体的扩展属性：主外表关系

		/// <summary>
		/// HashEntity calls this when a property is read. The relation kinds are resolved below;
		/// any other field is read by its field name from the entity's own values.
		/// </summary>
		object IHashEntityValueAccesser.GetValue(HashEntity instance, string key, Type type)
		{
			TableMetadata table = TableMetadataCache.GetTableMetadata(instance.EntityType);
			FieldMetadata field = table.GetFieldByPropertyName(key);

			if (field.FieldKind == FieldKind.OneToOne)
			{
				// 一对一关系下的外表
				return GetOneToOneValue(instance, field);
			}
			else if (field.FieldKind == FieldKind.OneToMany)
			{
				return GetOneToManyValue(instance, table, field);
			}
			else if (field.FieldKind == FieldKind.OneToOneCopy)
			{
				return GetOneToOneCopyValue(instance, field);
			}
			return HashEntity.GetValue(instance, field.FieldName, type);
		}

		private object GetOneToOneValue(HashEntity instance, FieldMetadata field)
		{
			object foreignEntity;
			// The loaded related entity is kept in the instance under the lowercased property
			// name, apart from the foreign key column. Once that key is present, even holding
			// null, no further lookup is made.
			string lowerPropertyName = field.PropertyName.ToLower();
			if (!instance.TryGetValue(lowerPropertyName, out foreignEntity))
			{
				foreignEntity = this.FindById(field.ForeignTable, instance[field.FieldName]);
				instance[lowerPropertyName] = foreignEntity;
			}
			else if (foreignEntity != null && !(foreignEntity is HashEntity))
			{
				// A plain IHashObject already stored under that key is wrapped once as an entity
				// and written back. Any other kind of value throws.
				if (foreignEntity is IHashObject)
				{
					foreignEntity = this.ToEntity(field.PropertyType, (IHashObject)foreignEntity);
					instance[lowerPropertyName] = foreignEntity;
				}
				else throw new InvalidOperationException();
			}
			return foreignEntity;
		}

		private object GetOneToOneCopyValue(HashEntity instance, FieldMetadata field)
		{
			object copyField = null;
			string lowerPropertyName = field.PropertyName.ToLower();
			if (!instance.TryGetValue(lowerPropertyName, out copyField))
			{
				// When the foreign row is missing nothing is stored, so null is returned and the
				// lookup runs again on the next read.
				object entity = this.FindById(field.ForeignTable, instance[field.FieldName]);
				if (entity != null)
				{
					copyField = (entity as HashEntity).GetValue<object>(field.CopyFieldName);
					instance[lowerPropertyName] = copyField;
				}
			}
			return copyField;
		}

		private IList GetOneToManyValue(HashEntity instance, TableMetadata table, FieldMetadata field)
		{
			// 一对多关系下的明细表
			object detail;
			string lowerPropertyName = field.PropertyName.ToLower();
			Type propertyType = field.PropertyType;
			if (!instance.TryGetValue(lowerPropertyName, out detail))
			{
				// Details are selected where the foreign column equals this entity's primary key
				// value.
				object id = instance[table.PrimaryKeyField.FieldName];
				detail = SelectByForeignId(field.ForeignTable, field.ForeignField, id, propertyType);
				instance[lowerPropertyName] = detail;
			}
			else if (detail != null)
			{
				// A stored non-generic list of rows is converted into a List of entities of the
				// property's element type, and it replaces the stored value.
				if (propertyType.IsGenericType && !detail.GetType().IsGenericType)
				{
					Type[] paramTypes = propertyType.GetGenericArguments();
					Type entityType = paramTypes[0];
					Type listType = _listGenericType.MakeGenericType(new Type[] { entityType });
					IList list = (IList)Activator.CreateInstance(listType);
					foreach (IHashObject row in (IList)detail)
					{
						list.Add(ToEntity(entityType, row));
					}
					instance[lowerPropertyName] = list;
					return list;
				}
			}
			return (IList)detail;
		}

		/// <summary>
		/// _listGenericType = typeof(List&lt;&gt;)
		/// </summary>
		private static Type _listGenericType = typeof(List<>);

		private IList SelectByForeignId(TableMetadata foreignTable, FieldMetadata foreignField, object id, Type type)
		{
			// Applies the same column rules as the primary key lookup, but filters on the foreign
			// column.
			string sql = GetSelectSql(foreignTable, foreignField.FieldName);
			db.AddParameter("id", id);
			IHashObjectList fromList = db.Select(sql);
			IList childList = CreateGenericeTypeIList(type);
			foreach (IHashObject from in fromList)
			{
				childList.Add(ToEntity(foreignTable.EntityType, from));
			}
			return childList;
		}

		private static IList CreateGenericeTypeIList(Type type)
		{
			Type[] paramTypes = type.GetGenericArguments();
			// The property type must be generic, and the list element type comes from its first
			// type argument. For example, IList<OrderLine> gives List<OrderLine>.
			if (paramTypes.Length == 0)
				throw new InvalidOperationException("范型参数不能为空");
			return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(paramTypes[0]));
		}

		void IHashEntityValueAccesser.SetValue(HashEntity instance, string key, object value)
		{
			TableMetadata table = TableMetadataCache.GetTableMetadata(instance.EntityType);
			FieldMetadata field = table.GetFieldByPropertyName(key);
			if (field.FieldKind == FieldKind.OneToOne)
			{
				// Assigning an entity stores it under the lowercased property name and writes its
				// ForeignField value into the foreign key column; a non-entity value throws. Null
				// writes null into the column and leaves any stored related entity in place.
				if (value != null)
				{
					HashEntity entity = value as HashEntity;
					if (entity == null)
					{
					    throw new InvalidOperationException();
					}
					instance[field.PropertyName.ToLower()] = value;
					value = entity[field.ForeignField.FieldName];
				}
			}
			HashEntity.SetValue(instance, field.FieldName, value);
		}

		#endregion

		private void AddLogItem(object obj, LogActionKind kind)
		{
			LogItem logItem = new LogItem();
			logItem.ActionKind = kind;
			HashEntity hashEntity = (HashEntity)obj;
			Type type = hashEntity.EntityType;
			logItem.Table = TableMetadataCache.GetTableMetadata(type);
			// Insert generates a Cuid when needed at queue time. Update and Delete check for a
			// primary key now, so a failure surfaces at the call rather than at Commit.
			if (kind == LogActionKind.Insert)
			{
				InitCuid(type, obj);
			}
			else if (kind == LogActionKind.Update || kind == LogActionKind.Delete)
			{
				logItem.Table.MustHavePrimaryKey();
			}
			// The entity object itself is queued, so changes made to it before Commit are what get
			// written.
			logItem.Record = hashEntity;
			this.logItems.Add(logItem);
		}

		#region 设置表名
		/// <summary>
		/// 设置实体对象的表名
		/// </summary>
		/// <typeparam name="T">实体</typeparam>
		/// <param name="tableName">表名</param>
		public void SetTableName<T>(string tableName) where T : IEntity
		{
			if (tableNames == null)
				tableNames = new Dictionary<Type, string>();
			tableNames[typeof(T)] = tableName;
		}

		private string GetTableName(TableMetadata table)
		{
			string name;
			// An override set for the entity type wins; otherwise the metadata table name is used.
			if (tableNames == null || !tableNames.TryGetValue(table.EntityType, out name))
			{
				name = table.TableName;
			}
			return name;
		}
		#endregion
	}
}
