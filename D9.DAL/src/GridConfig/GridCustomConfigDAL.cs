/*
 * Persists one user's layout of one grid as rows and rebuilds the layout on load. LoadData returns
 * the class cache's copy when one is present. Otherwise it runs both queries on a new Task opened
 * from ConnString and caches any non-null result. SaveData deletes and reinserts the rows in one
 * transaction, then resets the cache to the saved layout. InsertColumns flattens the layout into
 * one row per column, using -1 for unset order and visibility and 0 for unset width, and
 * ToConfigData reads those markers back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace D9.DAL.GridConfig
{
    /// <summary>
    /// Stores one user's layout of a grid in OT_GridColumnConfig (a row per column: order,
    /// frozen column count, visibility, width) and OT_GridColumnNewName (the captions the user
    /// gave), and keeps the last loaded or saved layout in the class cache.
    /// </summary>
    public class GridCustomConfigDAL : DALParent
    {
        /// <summary>
        /// These are the keys of the layout inside GridConfigData. InsertColumns and ToConfigData
        /// both use them, so saved and loaded layouts share the same names.
        /// </summary>
        private const string cColumnsDisplayOrder = "ColumnsDisplayOrder";
        private const string cColumnsVisible = "ColumnsVisible";
        private const string cColumnsWidth = "ColumnsWidth";
        private const string cColumnsCaption = "ColumnsCaption";
        private const string cFrozenColumnCount = "FrozenColumnCount";

        /// <summary>
        /// An empty cacheProfile makes the cache fall back to the database named in connString.
        /// </summary>
        public GridCustomConfigDAL(string connString, string cacheProfile)
            : base(connString, cacheProfile)
        {
        }

        #region sql
        /// <summary>
        /// Rows come back sorted by [Order], so rows with -1 come first. ToConfigData drops those
        /// from the order list, which therefore keeps the saved sequence.
        /// </summary>
        private const string queryColumnSql = @"SELECT ColumnField, [Order], LockedCount, ColumnVisible, ColumnsWidth FROM dbo.OT_GridColumnConfig
                                               WHERE ElyID = @ElyID AND GridID = @GridID ORDER BY [Order]";
        private const string queryNewNameSql = @"SELECT ColumnField, NewName FROM dbo.OT_GridColumnNewName WHERE ElyID = @ElyID AND GridID = @GridID";
        /// <summary>
        /// One batch clears both tables for this user and grid, so a save never leaves rows of the
        /// old layout beside the new ones.
        /// </summary>
        private const string deleteSql = @"DELETE FROM dbo.OT_GridColumnConfig WHERE ElyID = @ElyID AND GridID = @GridID
                                          DELETE FROM dbo.OT_GridColumnNewName WHERE ElyID = @ElyID AND GridID = @GridID";
        private const string insertColumnSql = @"INSERT INTO dbo.OT_GridColumnConfig (ElyID, GridID, ColumnField, [Order], LockedCount, ColumnVisible, ColumnsWidth)
                                                VALUES (@ElyID, @GridID, @ColumnField, @Order, @LockedCount, @ColumnVisible, @ColumnsWidth)";
        private const string insertNewNameSql = @"INSERT INTO dbo.OT_GridColumnNewName (ElyID, GridID, ColumnField, NewName) VALUES (@ElyID, @GridID, @ColumnField, @NewName)";
        #endregion

        /// <summary>
        /// 加载表格配置; null when the user has saved no layout for the grid.
        /// </summary>
        public GridConfigData LoadData(string gridId, int etypeid)
        {
            // The cache is checked before any database work, so a hit returns without opening a
            // connection.
            GridConfigData data = CacheHelper.GetData<GridConfigData>();
            if (data != null)
            {
                return data;
            }
            // A fresh Task, disposed at the end of this block, is used instead of Db. The
            // parameters are added again before the second query, just as they were before the
            // first.
            using (var db = new Task(ConnString))
            {
                db.AddParameter("@ElyID", etypeid);
                db.AddParameter("@GridID", gridId);
                DataTable columns = db.ExecuteSQL(queryColumnSql);
                db.AddParameter("@ElyID", etypeid);
                db.AddParameter("@GridID", gridId);
                DataTable names = db.ExecuteSQL(queryNewNameSql);
                data = ToConfigData(columns, names);
            }
            // A null result, meaning no rows in either table, is not cached, so the next call
            // queries the database again.
            if (data != null)
            {
                CacheHelper.SetData(data);
            }
            return data;
        }

        /// <summary>
        /// 保存表格配置: the grid's rows are replaced in one transaction; a null layout only
        /// removes them.
        /// </summary>
        public void SaveData(string gridId, int etypeid, GridConfigData data)
        {
            using (var db = new Task(ConnString))
            {
                // The delete and every insert share this transaction. Any failure rolls all of
                // them back and rethrows before the cache lines below are reached.
                db.BeginTransaction();
                try
                {
                    db.AddParameter("@ElyID", etypeid);
                    db.AddParameter("@GridID", gridId);
                    db.ExecuteNonQuerySQL(deleteSql);
                    if (data != null)
                    {
                        InsertColumns(db, gridId, etypeid, data);
                    }
                    db.CommitTransaction();
                }
                catch
                {
                    db.RollbackTransaction();
                    throw;
                }
            }
            // The cache changes only after commit. It is cleared and then given the saved layout,
            // or it stays empty when data is null.
            CacheHelper.InvalidData();
            if (data != null)
            {
                CacheHelper.SetData(data);
            }
        }

        private static void InsertColumns(Task db, string gridId, int etypeid, GridConfigData data)
        {
            // Any part may be missing from the layout; a missing order list or dictionary is
            // skipped below.
            IList order = data.GetValue<IList>(cColumnsDisplayOrder);
            IHashObject visible = data.GetValue<IHashObject>(cColumnsVisible);
            IHashObject width = data.GetValue<IHashObject>(cColumnsWidth);
            IHashObject caption = data.GetValue<IHashObject>(cColumnsCaption);
            int frozen = data.GetValue<int>(cFrozenColumnCount);

            // Columns in the saved display order first, then those only given a width or a
            // visibility; each column is one row.
            List<string> fields = new List<string>();
            if (order != null)
            {
                foreach (object field in order)
                {
                    AddField(fields, Convert.ToString(field));
                }
            }
            if (visible != null)
            {
                foreach (string field in visible.Keys)
                {
                    AddField(fields, field);
                }
            }
            if (width != null)
            {
                foreach (string field in width.Keys)
                {
                    AddField(fields, field);
                }
            }
            // For example, order [A, B], visible {B, C} and width {D} give the fields A, B, C, D,
            // saved with Order 0, 1, -1, -1.
            for (int i = 0; i < fields.Count; i++)
            {
                string field = fields[i];
                db.AddParameter("@ElyID", etypeid);
                db.AddParameter("@GridID", gridId);
                db.AddParameter("@ColumnField", field);
                // Columns outside the saved order keep -1, so loading leaves them out of it.
                db.AddParameter("@Order", order != null && i < order.Count ? i : -1);
                // Every row carries the same frozen count, and ToConfigData takes the largest one
                // back.
                db.AddParameter("@LockedCount", frozen);
                // Visibility is saved as 1 or 0 where the layout sets it and as -1 where it does
                // not, so loading leaves that column's visibility out.
                db.AddParameter("@ColumnVisible", visible != null && visible.ContainsKey(field) ? (Convert.ToBoolean(visible[field]) ? 1 : 0) : -1);
                // A column with no width saves 0, which loading skips because it keeps only widths
                // above 0.
                db.AddParameter("@ColumnsWidth", width != null && width.ContainsKey(field) ? Convert.ToDecimal(width[field]) : 0m);
                db.ExecuteNonQuerySQL(insertColumnSql);
            }
            // Captions go to their own table, keyed by column, whether or not that column got a
            // config row.
            if (caption != null)
            {
                foreach (var item in caption)
                {
                    // Empty captions are not saved, so loading produces no caption entry for that
                    // column.
                    string newName = Convert.ToString(item.Value);
                    if (string.IsNullOrEmpty(newName))
                    {
                        continue;
                    }
                    db.AddParameter("@ElyID", etypeid);
                    db.AddParameter("@GridID", gridId);
                    db.AddParameter("@ColumnField", item.Key);
                    db.AddParameter("@NewName", newName);
                    db.ExecuteNonQuerySQL(insertNewNameSql);
                }
            }
        }

        /// <summary>
        /// Ignores empty names and keeps a repeated name at its first position.
        /// </summary>
        private static void AddField(List<string> fields, string field)
        {
            if (!string.IsNullOrEmpty(field) && !fields.Contains(field))
            {
                fields.Add(field);
            }
        }

        /// <summary>
        /// Rebuilds the layout from the rows: the display order from the columns with an order,
        /// visibility where it was set, widths above 0, the frozen column count and the captions.
        /// </summary>
        private static GridConfigData ToConfigData(DataTable columns, DataTable names)
        {
            // The result is null only when both tables are empty. A layout with captions alone
            // still loads, but without order, visibility, width or frozen keys.
            bool hasColumns = columns != null && columns.Rows.Count > 0;
            bool hasNames = names != null && names.Rows.Count > 0;
            if (!hasColumns && !hasNames)
            {
                return null;
            }
            GridConfigData data = new GridConfigData();
            if (hasColumns)
            {
                List<string> order = new List<string>();
                IHashObject visible = new HashObject();
                IHashObject width = new HashObject();
                int frozen = 0;
                foreach (DataRow row in columns.Rows)
                {
                    string field = Convert.ToString(row["ColumnField"]);
                    // Only rows saved with an order of 0 or more join the display order, in the
                    // [Order] sequence the query returned.
                    if (Convert.ToInt32(row["Order"]) >= 0)
                    {
                        order.Add(field);
                    }
                    int columnVisible = Convert.ToInt32(row["ColumnVisible"]);
                    if (columnVisible >= 0)
                    {
                        visible[field] = columnVisible == 1;
                    }
                    // The width is converted to int, and 0 or less means no width was set.
                    int columnWidth = Convert.ToInt32(row["ColumnsWidth"]);
                    if (columnWidth > 0)
                    {
                        width[field] = columnWidth;
                    }
                    // InsertColumns gives every row the same count, so the maximum recovers it; if
                    // no row holds more than 0, it stays 0.
                    frozen = Math.Max(frozen, Convert.ToInt32(row["LockedCount"]));
                }
                // The order key is left out when no column had an order. Visibility, width and
                // frozen are always set once there are column rows, even if the dictionaries are
                // empty.
                if (order.Count > 0)
                {
                    data[cColumnsDisplayOrder] = order;
                }
                data[cColumnsVisible] = visible;
                data[cColumnsWidth] = width;
                data[cFrozenColumnCount] = frozen;
            }
            if (hasNames)
            {
                IHashObject caption = new HashObject();
                foreach (DataRow row in names.Rows)
                {
                    // If a ColumnField repeats, the last NewName read for it wins.
                    caption[Convert.ToString(row["ColumnField"])] = Convert.ToString(row["NewName"]);
                }
                data[cColumnsCaption] = caption;
            }
            return data;
        }
    }
}
