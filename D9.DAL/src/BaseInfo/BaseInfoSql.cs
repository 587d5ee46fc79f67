/*
 * Shared SQL helpers for the base-data DAL classes, each working on the caller's DbHelper.
 * ToParams and ItemParams turn models or dictionaries into parameter sets, and SaveItems feeds
 * them to a procedure one item at a time. CodeFree and RefuseDuplicate check numbers, while
 * CheckUsed, FirstCell and DeleteUnused guard deletes. GetTreePath rebuilds a node's ancestry from
 * the Path prefix. Table and column names are spliced in with string.Format, and values go through
 * AddParameter.
 */
namespace D9.DAL.BaseInfo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using D9.Interface.Model;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 基础资料DAL共用的语句：模型转参数、启用停用、使用检查、树路径
    /// The table and column names passed in are the DAL's own constants, never user input;
    /// every value goes in as a parameter.
    /// </summary>
    internal static class BaseInfoSql
    {
        /// <summary>
        /// 模型的公共字段和属性（简单类型）转成参数集合，名称与字段名相同
        /// </summary>
        internal static IHashObject ToParams(object model)
        {
            // A null model yields an empty parameter set rather than an error.
            IHashObject param = new HashObject();
            if (model == null)
            {
                return param;
            }
            foreach (FieldInfo field in model.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only simple types are copied, so nested models and collections are left out.
                if (IsSimple(field.FieldType))
                {
                    param[field.Name] = field.GetValue(model);
                }
            }
            foreach (PropertyInfo property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Write-only properties and indexers are skipped; an indexer would need arguments
                // for GetValue.
                if (property.CanRead && property.GetIndexParameters().Length == 0 && IsSimple(property.PropertyType))
                {
                    // Properties are read after fields, so a key already set by a field is
                    // overwritten.
                    param[property.Name] = property.GetValue(model, null);
                }
            }
            return param;
        }

        private static bool IsSimple(Type type)
        {
            // Nullable<T> is unwrapped, so int? and DateTime? count as simple, just like int and
            // DateTime.
            Type inner = Nullable.GetUnderlyingType(type) ?? type;
            return inner.IsPrimitive || inner.IsEnum || inner == typeof(string) || inner == typeof(decimal)
                || inner == typeof(DateTime) || inner == typeof(byte[]);
        }

        /// <summary>
        /// 修改启用(1)/停用(0)状态
        /// </summary>
        internal static bool ChangeState(DbHelper db, string table, string keyField, int isEnable, int id)
        {
            db.AddParameter("@ID", id);
            db.AddParameter("@isEnable", isEnable);
            try
            {
                // Returns true once the statement runs, even if no row had that id. Only an
                // exception gives false.
                db.ExecuteNonQuerySQL(string.Format("UPDATE dbo.{0} SET Stt=@isEnable WHERE {1}=@ID", table, keyField));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 基础资料是否被使用：UP_BD_CheckUsed 的第一格为空表示未使用，否则是使用它的地方
        /// </summary>
        internal static string CheckUsed(DbHelper db, int typeID, char type)
        {
            db.AddParameter("@TypeID", typeID);
            db.AddParameter("@Type", type);
            // The parameters are added by name first; the procedure is called without a parameter
            // object.
            return FirstCell(db.ExecuteProcedure("UP_BD_CheckUsed"));
        }

        /// <summary>
        /// 结果表第一格的文本，没有或为空值时为空串
        /// </summary>
        internal static string FirstCell(DataTable dt)
        {
            // Example: an empty table, a table with no columns, or a NULL first cell all give the
            // empty string, which callers read as not used.
            if (dt.Rows.Count == 0 || dt.Columns.Count == 0 || dt.Rows[0][0] is DBNull)
            {
                return "";
            }
            return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// 树节点的路径：从根到本节点的ID、名称、编号，各自以逗号相连，三者用~分隔
        /// </summary>
        internal static string GetTreePath(DbHelper db, string table, string keyField, string nameField, string codeField, int id)
        {
            db.AddParameter("@ID", id);
            // Joins node n to every row p whose Path is a prefix of n's Path. That covers n itself
            // and all its ancestors, and ordering by Lvl puts the root first.
            string sql = string.Format(@"SELECT p.{1} AS ID,p.{2} AS Name,p.{3} AS Code FROM dbo.{0} n
                            INNER JOIN dbo.{0} p ON n.Path LIKE p.Path+'%' WHERE n.{1}=@ID ORDER BY p.Lvl", table, keyField, nameField, codeField);
            List<string> ids = new List<string>();
            List<string> names = new List<string>();
            List<string> codes = new List<string>();
            foreach (DataRow row in db.ExecuteSQL(sql).Rows)
            {
                ids.Add(Convert.ToString(row[0]));
                names.Add(Convert.ToString(row[1]));
                codes.Add(Convert.ToString(row[2]));
            }
            if (ids.Count == 0)
            {
                return "";
            }
            // Example: node 12 under 5 under root 1 gives 1,5,12~the names in the same order~the
            // codes in the same order. An unknown id gives the empty string.
            return string.Join(",", ids.ToArray()) + "~" + string.Join(",", names.ToArray()) + "~" + string.Join(",", codes.ToArray());
        }

        /// <summary>
        /// 编号可用（表中没有其它行用它）时为 true；id 是本行，新增时为 0
        /// </summary>
        internal static bool CodeFree(DbHelper db, string table, string codeField, string keyField, string code, int id)
        {
            db.AddParameter("@Code", code ?? "");
            db.AddParameter("@ID", id);
            // Example: if code 01 is used only by row 3, the result is true for id 3 (a row
            // editing itself) and false for id 0 (a new row).
            return db.ExecuteIntSQL(string.Format("SELECT COUNT(1) FROM dbo.{0} WHERE {1}=@Code AND {2}<>@ID", table, codeField, keyField)) == 0;
        }

        /// <summary>
        /// 编号重复时结果为失败（带上已用此编号的那一行的名称）并返回 true；sql 只查那一行的名称，参数由调用方加好
        /// </summary>
        internal static bool RefuseDuplicate(DbHelper db, string sql, string caption, IResultData result)
        {
            // A null row means the query found no other row with that number.
            DataRow dr = db.ExecuteFirstRowSQL(sql);
            if (dr == null)
            {
                return false;
            }
            result.IsSuccess = false;
            // Only the first column of the row is used, so the sql must return the name first.
            result.CustomData = string.Format("与名称【{0}】的{1}编号相同", dr[0], caption);
            return true;
        }

        /// <summary>
        /// 删除未被使用的基础资料：被使用时结果为失败并说明在哪里使用；deleteSql 用参数 @ID
        /// </summary>
        internal static IResultData DeleteUnused(DbHelper db, int id, char type, string caption, string deleteSql)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // A non-empty answer names where the record is used and goes into the failure message.
            string used = CheckUsed(db, id, type);
            if (used != "")
            {
                result.IsSuccess = false;
                result.CustomData = string.Format("{0}在【{1}】中被使用，不能删除", caption, used);
                return result;
            }
            db.AddParameter("@ID", id);
            // Success does not depend on how many rows the delete removed.
            db.ExecuteNonQuerySQL(deleteSql);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 存储过程返回的新ID（没有时为原值）
        /// </summary>
        internal static long ReturnedID(DataTable dt, string column, long current)
        {
            // Falls back to current when there are no rows, the column is missing, or its value is
            // NULL. For example, saving a new record with id 0 returns the new id, while a
            // procedure that returns nothing keeps the old id.
            if (dt.Rows.Count > 0 && dt.Columns.Contains(column) && !(dt.Rows[0][column] is DBNull))
            {
                return Convert.ToInt64(dt.Rows[0][column]);
            }
            return current;
        }

        /// <summary>
        /// 明细（每项是实体或哈希）逐行交给存储过程，带上所属单据/资料的ID
        /// </summary>
        internal static void SaveItems(DbHelper db, IList items, string keyName, object keyValue, string procedureName)
        {
            // A null list saves nothing, and so does an empty list.
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                IHashObject param = ItemParams(item);
                // The owner key is set last, so it overrides any same-named key in the item.
                param[keyName] = keyValue;
                // Each item is a separate procedure call.
                db.ExecuteProcedure(procedureName, param);
            }
        }

        /// <summary>
        /// 标为已上传网店（IsUpload=1）：id 为空时是全部待上传的行
        /// </summary>
        internal static void MarkUploaded(DbHelper db, string table, string keyField, int? id)
        {
            // With an id, only that row is marked; with null, every row still at IsUpload=0 is
            // marked.
            if (id.HasValue)
            {
                db.AddParameter("@ID", id.Value);
                db.ExecuteNonQuerySQL(string.Format("UPDATE dbo.{0} SET IsUpload=1 WHERE {1}=@ID", table, keyField));
            }
            else
            {
                db.ExecuteNonQuerySQL(string.Format("UPDATE dbo.{0} SET IsUpload=1 WHERE IsUpload=0", table));
            }
        }

        /// <summary>
        /// 第一行数据；没有行时为空对象
        /// </summary>
        internal static IHashObject FirstRow(DataTable dt)
        {
            // Never returns null, so callers get an empty object for an empty table.
            return DbHelper.DataTableFirstRowToObject(dt) ?? new HashObject();
        }

        /// <summary>
        /// 列表项（实体或哈希）的参数集合
        /// </summary>
        internal static IHashObject ItemParams(object item)
        {
            // A dictionary keeps its own keys, converted to strings; anything else goes through
            // ToParams.
            IDictionary dict = item as IDictionary;
            if (dict == null)
            {
                return ToParams(item);
            }
            IHashObject param = new HashObject();
            foreach (DictionaryEntry entry in dict)
            {
                param[Convert.ToString(entry.Key)] = entry.Value;
            }
            return param;
        }
    }
}
