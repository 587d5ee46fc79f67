/*
 * Maps between public entity classes and database rows over one DbHelper. Selects turn the result
 * table into entities through the ToEntity and ToEntities extensions. Inserts and updates take the
 * table name and column list from EntityMetadataCache and build the statement with SqlHelper. They
 * then bind each chosen property value to the DbHelper as a parameter named after its field, and
 * execute the statement on that same DbHelper. GetFieldNames picks the columns to write: a fields
 * array either selects columns or, with ignore set, excludes them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;


using Galbenia.Web.Script;
using Galbenia.Web.Entity.Internal;

namespace Galbenia.Web.Entity
{
    public class DbEntity
    {
        private DbHelper db;
        public DbEntity(DbHelper db)
        {
            if (db == null) throw new ArgumentNullException("db");
            this.db = db;
        }

        public DbHelper DbHelper
        {
            get
            {
                return this.db;
            }
        }

        /// <summary>
        /// Runs the whole query but maps only the first row. Returns null when the table is null or
        /// has no rows.
        /// </summary>
        public T SelectFirst<T>(String sql) where T : class,new()
        {
            DataTable dataTable = DbHelper.ExecuteSQL(sql);
            if (dataTable == null || dataTable.Rows.Count == 0) return null;

            DataRow datarow = dataTable.Rows[0];
            return datarow.ToEntity<T>();
        }
        public IList<T> Select<T>(String sql) where T : class,new()
        {
            // The cast picks the IHashObject overload, so the query runs with no parameter values.
            return this.Select<T>(sql, (IHashObject)null);
        }
        public IList<T> Select<T>(String sql, IHashObject paramValues) where T : class,new()
        {
            DataTable dataTable = DbHelper.ExecuteSQL(sql, paramValues);
            return dataTable.ToEntities<T>();
        }
        public IList<T> Select<T>(String sql, IDictionary<String, Object> paramValues) where T : class,new()
        {
            DataTable dataTable = DbHelper.ExecuteSQL(sql, paramValues);
            return dataTable.ToEntities<T>();
        }
        public Int32 Insert(Object entity)
        {
            return this.Insert(entity, null, false);
        }
        /// <summary>
        /// 将实体entity插入数据表tableName.
        /// </summary>
        /// <param name="entity">实体对象.</param>
        /// <param name="fields">需要操作的实体属性名集合.</param>
        /// <param name="ignore">是否排除fields属性的插入操作.</param>
        /// <returns>插入的数据条数.</returns>
        public Int32 Insert(Object entity, String[] fields, Boolean ignore = false)
        {
            EntityMetadata tableData = GetEntityMetadata(entity);
            // With fields null, every mapped column of the entity is written.
            List<String> fieldNames = GetFieldNames(tableData, fields, null, ignore);

            String sql = SqlHelper.BuildInsertSql(tableData.TableName, fieldNames.ToArray());
            // Parameters are added to the same DbHelper that runs the statement on the next line,
            // so binding must come before execution.
            BindParameters(entity, tableData, fieldNames);
            return db.ExecuteNonQuerySQL(sql);
        }
        public Int32 BatchInsert<T>(IList<T> list) where T : class,new()
        {
            return this.BatchInsert<T>(list, null, false);
        }
        /// <summary>
        /// Inserts one entity at a time, each with its own statement. It returns list.Count, not
        /// the summed results of each Insert, and a null list throws on the foreach.
        /// </summary>
        public Int32 BatchInsert<T>(IList<T> list, String[] fields, Boolean ignore = false) where T : class,new()
        {
            foreach (T entity in list)
            {
                this.Insert(entity, fields, ignore);
            }
            return list.Count;
        }
        public Int32 Update(Object entity, String keyField)
        {
            return this.Update(entity, keyField, null, false);
        }
        public Int32 Update(Object entity, String keyField, String[] fields, Boolean ignore = false)
        {
            // Only a null or empty single key is rejected here. The array overload checks only for
            // null, so an empty array goes on to BuildUpdateSql.
            if (String.IsNullOrEmpty(keyField))
            {
                throw new InvalidOperationException(String.Format("keyField参数不能处理为null"));
            }
            return this.Update(entity, new String[] { keyField }, fields, ignore);
        }
        public Int32 Update(Object entity, String[] keyFieldNames)
        {
            return this.Update(entity, keyFieldNames, null, false);
        }
        public Int32 Update(Object entity, String[] keyFieldNames, String[] fields, Boolean ignore = false)
        {
            if (keyFieldNames == null)
            {
                throw new InvalidOperationException(String.Format("keyFieldNames参数不能处理为null"));
            }
            EntityMetadata tableData = GetEntityMetadata(entity);
            // Keys are appended to an explicit fields list so their values get bound as well. For
            // example, fields [Name] with keys [Id] binds Name and Id.
            List<String> fieldNames = GetFieldNames(tableData, fields, keyFieldNames, ignore);

            String sql = SqlHelper.BuildUpdateSql(tableData.TableName, keyFieldNames, fieldNames.ToArray());
            BindParameters(entity, tableData, fieldNames);
            return db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// Binds every mapped field of the entity to the DbHelper without executing any statement.
        /// </summary>
        public void BindParameters(Object entity)
        {
            BindParameters(entity, null, false);
        }
        public void BindParameters(Object entity, String[] fields, Boolean ignore = false)
        {
            EntityMetadata tableData = GetEntityMetadata(entity);
            List<String> fieldNames = GetFieldNames(tableData, fields, null, ignore);

            BindParameters(entity, tableData, fieldNames);
        }
        private void BindParameters(Object entity, EntityMetadata tableData, List<String> fieldNames)
        {
            foreach (String fieldName in fieldNames)
            {
                PropertyInfo pi = tableData.GetPropertyMeta(fieldName).PropertyInfo;

                // GetGetMethod() without arguments returns only a public getter, so a property
                // whose getter is missing or non-public binds DBNull.
                MethodInfo getter = pi.GetGetMethod();
                if (getter == null)
                {
                    // 性能考虑不抛出异常.
                    db.AddParameter(fieldName, DBNull.Value);
                }
                else
                {
                    Object fieldValue = getter.Invoke(entity, null);
                    db.AddParameter(fieldName, fieldValue);
                }
            }
        }
        /// <summary>
        /// Take DbFieldNames [Id, Name, Age], fields [Age] and keys [Id]: ignore true gives [Id,
        /// Name], and ignore false gives [Age, Id]. With ignore true the keys are not added, and
        /// names not in the list are skipped by Remove.
        /// </summary>
        private static List<String> GetFieldNames(EntityMetadata table, String[] fields, String[] keyFields, Boolean ignore = false)
        {
            List<String> dbFieldNames = table.DbFieldNames;
            if (fields == null)
            {
                return dbFieldNames;
            }
            List<String> fieldsList;
            if (ignore)
            {
                fieldsList = new List<String>(dbFieldNames);
                foreach (String fieldName in fields)
                {
                    fieldsList.Remove(fieldName);
                }
            }
            else
            {
                fieldsList = new List<String>(fields);
                if (keyFields != null && keyFields.Length > 0)
                {
                    fieldsList.AddRange(keyFields);
                }
            }
            return fieldsList;
        }

        private EntityMetadata GetEntityMetadata(Object entity)
        {
            if (entity == null)
            {
                throw new InvalidOperationException(String.Format("DbEntity不能处理为null的实体."));
            }
            Type entityType = entity.GetType();
            // Nested types report IsPublic as false, so they are rejected along with structs and
            // non-public classes.
            if (!entityType.IsClass || !entityType.IsPublic)
            {
                throw new InvalidOperationException(String.Format("DbEntity不能处理非class实体对象."));
            }
            EntityMetadata result = EntityMetadataCache.GetEntityMetadata(entityType);
            // A type without a table name cannot be written, so the call stops here before any SQL
            // is built.
            if (String.IsNullOrEmpty(result.TableName))
            {
                throw new InvalidOperationException(String.Format("DbEntity.Insert插入的对象{0}缺少EntityClassAttribute(TableName = ?)特性.", result.EntityType.FullName));
            }
            return result;
        }
    }
}
