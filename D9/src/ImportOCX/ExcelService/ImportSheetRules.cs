/*
 * Holds the template-driven rules shared by both import services. Reading goes FindHeaderRow, then
 * MapHeader, then SheetToTable, each matching header text to template captions or field names
 * through FindColumn and CellText. Data sent back by the page goes through FillTable. CheckRows
 * then validates rows with CheckValue, per-column uniqueness and a composite-key check, and writes
 * messages into the result column. WriteWorkbook writes a table back out under template captions.
 * Cell values are kept as strings throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using D9.ImportOCX.Model;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace D9.ImportOCX.ExcelService
{
    /// <summary>
    /// 导入模板（XMLTable）对Excel的读取、检查、补全与导出规则，
    /// ExcelImportService 与 NewExcelService 共用
    /// </summary>
    internal static class ImportSheetRules
    {
        /// <summary>
        /// 导入结果列：页面把每行的检查或导入结果写在这一列
        /// </summary>
        public const string ResultColumn = "result";

        /// <summary>
        /// 导入方式：覆盖（文件名含“覆盖”），只带Excel里有的列，其余为补充
        /// </summary>
        public const int CoverImport = 2;

        /// <summary>
        /// 模板列：按列标题或字段名匹配（忽略首尾空格和必填标记*）
        /// </summary>
        public static ColumnData FindColumn(XMLTable table, string header)
        {
            // Example: header " *Qty " becomes Qty and matches a column captioned Qty* or one
            // whose DataField is qty; case is ignored and the first matching template column wins.
            string text = NormalizeHeader(header);
            // Empty header text never matches, so a template column whose caption normalizes to
            // empty cannot claim blank cells.
            if (text.Length == 0 || table.ColumnsData == null)
            {
                return null;
            }
            foreach (ColumnData column in table.ColumnsData)
            {
                if (string.Equals(NormalizeHeader(column.Caption), text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(column.DataField, text, StringComparison.OrdinalIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }

        private static string NormalizeHeader(string header)
        {
            // Trims spaces, then asterisks, then spaces again: " * Name * " becomes "Name";
            // asterisks inside the text are kept.
            return (header ?? string.Empty).Trim().Trim('*').Trim();
        }

        /// <summary>
        /// 表头行：第一个有模板列的行
        /// </summary>
        public static IRow FindHeaderRow(ISheet sheet, XMLTable table)
        {
            // Rows are scanned from the top, so title or note rows above the header are passed
            // over; the first row with any cell that matches a template column is taken as the
            // header.
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                // Rows never written in the file come back as null.
                if (row == null)
                {
                    continue;
                }
                foreach (ICell cell in row.Cells)
                {
                    if (FindColumn(table, CellText(cell)) != null)
                    {
                        return row;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 单元格的文本值（日期按yyyy-MM-dd HH:mm:ss，数值不带千分位）
        /// </summary>
        public static string CellText(ICell cell)
        {
            if (cell == null)
            {
                return string.Empty;
            }
            // A formula is judged by its cached result type, so the text is the last calculated
            // value saved in the file, not the formula itself.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    // Excel stores dates as numbers with a date format; without this check a date
                    // would come out as a day serial number.
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        DateTime? date = cell.DateCellValue;
                        return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
                    }
                    // Invariant culture gives a dot as the decimal point and no thousands
                    // separator, e.g. 1234.5; very large values can come out in exponent form such
                    // as 1E+16, which CheckValue's number parse accepts.
                    return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                case CellType.String:
                    return (cell.StringCellValue ?? string.Empty).Trim();
                case CellType.Boolean:
                    // TRUE and FALSE become 1 and 0.
                    return cell.BooleanCellValue ? "1" : "0";
                default:
                    // Blank, error and other cell types give empty text, so such cells count as
                    // empty and fail a required check.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Excel列序号 -> 模板列（不在模板中的列不读）
        /// </summary>
        public static Dictionary<int, ColumnData> MapHeader(IRow header, XMLTable table)
        {
            Dictionary<int, ColumnData> map = new Dictionary<int, ColumnData>();
            foreach (ICell cell in header.Cells)
            {
                ColumnData column = FindColumn(table, CellText(cell));
                // If two Excel columns match the same template column, only the first in cell
                // order is read and the others are ignored.
                if (column != null && !map.ContainsValue(column))
                {
                    map.Add(cell.ColumnIndex, column);
                }
            }
            return map;
        }

        /// <summary>
        /// 把工作表读成DataTable：列为模板字段（DataField）加结果列；
        /// 缺少必填列的Excel不能导入；补充导入带全部模板列，覆盖导入只带Excel里有的列
        /// </summary>
        public static DataTable SheetToTable(ISheet sheet, XMLTable table, int importType, bool includeEmptyRows)
        {
            // A null sheet gets the same error as a sheet with no header row.
            IRow header = sheet == null ? null : FindHeaderRow(sheet, table);
            if (header == null)
            {
                throw new NotSupportedException(string.Format("Excel中没有“{0}”的列，请使用导入模板！", table.Name));
            }
            Dictionary<int, ColumnData> map = MapHeader(header, table);
            List<string> missing = new List<string>();
            foreach (ColumnData column in table.ColumnsData)
            {
                // NotEmpty == 1 marks a required column; it must be in the header even for a cover
                // import.
                if (column.NotEmpty == 1 && !map.ContainsValue(column))
                {
                    missing.Add(column.Caption);
                }
            }
            if (missing.Count > 0)
            {
                throw new NotSupportedException("Excel缺少必填列：" + string.Join("，", missing.ToArray()));
            }

            DataTable dt = new DataTable(table.Name);
            foreach (ColumnData column in table.ColumnsData)
            {
                // Example: template A, B, C and an Excel sheet with A and C give columns A, B, C,
                // result for a supplementary import, and A, C, result for a cover import; column
                // order follows the template, not the sheet.
                if (importType != CoverImport || map.ContainsValue(column))
                {
                    dt.Columns.Add(column.DataField, typeof(string));
                }
            }
            dt.Columns.Add(ResultColumn, typeof(string));

            // Data runs from the row after the header to LastRowNum; rows missing from the file
            // are read as all empty.
            for (int r = header.RowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                DataRow dr = dt.NewRow();
                bool blank = true;
                foreach (KeyValuePair<int, ColumnData> item in map)
                {
                    // A cell missing from the row comes back as null, which CellText turns into
                    // empty text.
                    string text = row == null ? string.Empty : CellText(row.GetCell(item.Key));
                    dr[item.Value.DataField] = text;
                    // A row is blank only if every mapped cell is empty; cells in unmapped columns
                    // are not looked at.
                    blank &= text.Length == 0;
                }
                if (blank && !includeEmptyRows)
                {
                    continue;
                }
                // Template columns absent from the sheet and the result column get empty strings
                // instead of DBNull, so later code can read every cell as text.
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dr.IsNull(dc))
                    {
                        dr[dc] = string.Empty;
                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 页面传回的数据补全：补充导入补上缺少的模板列，加结果列，空值为""，去掉空行
        /// </summary>
        public static DataTable FillTable(DataTable dt, XMLTable table, int importType, bool includeEmptyRows)
        {
            foreach (ColumnData column in table.ColumnsData)
            {
                // Existing columns are kept, including ones outside the template; a cover import
                // adds no template columns.
                if (importType != CoverImport && !dt.Columns.Contains(column.DataField))
                {
                    dt.Columns.Add(column.DataField, typeof(string));
                }
            }
            if (!dt.Columns.Contains(ResultColumn))
            {
                dt.Columns.Add(ResultColumn, typeof(string));
            }
            // Walking backwards keeps RemoveAt from shifting rows that have not been visited yet.
            for (int r = dt.Rows.Count - 1; r >= 0; r--)
            {
                DataRow dr = dt.Rows[r];
                bool blank = true;
                foreach (DataColumn dc in dt.Columns)
                {
                    // Every cell, including cells of columns outside the template, is rewritten as
                    // trimmed text.
                    string text = dr.IsNull(dc) ? string.Empty : Convert.ToString(dr[dc], CultureInfo.InvariantCulture).Trim();
                    dr[dc] = text;
                    // The result column does not count toward blankness, so a row holding only an
                    // old message is still removed.
                    if (dc.ColumnName != ResultColumn)
                    {
                        blank &= text.Length == 0;
                    }
                }
                if (blank && !includeEmptyRows)
                {
                    dt.Rows.RemoveAt(r);
                }
            }
            return dt;
        }

        /// <summary>
        /// 按模板检查每行（必填、长度、数据类型、正数、唯一、主键、特殊字符），
        /// 不通过的行把原因写进结果列；全部通过返回true
        /// </summary>
        public static bool CheckRows(DataTable dt, XMLTable table)
        {
            // Adds the result column when the table lacks one, so messages can always be written.
            if (!dt.Columns.Contains(ResultColumn))
            {
                dt.Columns.Add(ResultColumn, typeof(string));
            }
            bool passed = true;
            // uniques keeps the values seen per Unique column for this call only, ignoring case;
            // keys keeps the joined primary-key values of rows already checked.
            Dictionary<string, HashSet<string>> uniques = new Dictionary<string, HashSet<string>>();
            HashSet<string> keys = new HashSet<string>();
            foreach (DataRow dr in dt.Rows)
            {
                List<string> errors = new List<string>();
                foreach (ColumnData column in table.ColumnsData)
                {
                    // Template columns not in the table, as in a cover import, are not checked at
                    // all, required or not.
                    if (!dt.Columns.Contains(column.DataField))
                    {
                        continue;
                    }
                    // DBNull gives empty text here.
                    string text = Convert.ToString(dr[column.DataField], CultureInfo.InvariantCulture).Trim();
                    string error = CheckValue(column, text, table.Filter);
                    // Only non-empty values that passed CheckValue enter the set, so blank values
                    // are never compared and a bad value cannot block a later good one. Example:
                    // ABC then abc in a Unique column gives the second row a duplicate message.
                    if (error == null && column.Unique == 1 && text.Length > 0)
                    {
                        HashSet<string> seen;
                        if (!uniques.TryGetValue(column.DataField, out seen))
                        {
                            seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                            uniques.Add(column.DataField, seen);
                        }
                        if (!seen.Add(text))
                        {
                            error = column.Caption + "重复";
                        }
                    }
                    if (error != null)
                    {
                        errors.Add(error);
                    }
                }
                if (table.PrimaryKeys != null && table.PrimaryKeys.Count > 0)
                {
                    List<string> values = new List<string>();
                    foreach (string key in table.PrimaryKeys)
                    {
                        // A key column missing from the table counts as empty.
                        values.Add(dt.Columns.Contains(key) ? Convert.ToString(dr[key], CultureInfo.InvariantCulture).Trim() : string.Empty);
                    }
                    if (!keys.Add(string.Join("\u0001", values.ToArray()).ToUpperInvariant()))
                    {
                        errors.Add("数据重复：" + string.Join(",", values.ToArray()));
                    }
                }
                // Messages are joined by a full-width semicolon; a passing row gets an empty
                // string, which clears any earlier message.
                dr[ResultColumn] = string.Join("；", errors.ToArray());
                passed &= errors.Count == 0;
            }
            return passed;
        }

        /// <summary>
        /// 一个值的检查，通过返回null
        /// </summary>
        private static string CheckValue(ColumnData column, string text, string filter)
        {
            // An empty value fails only the required check; length, type and character rules apply
            // just to non-empty text.
            if (text.Length == 0)
            {
                return column.NotEmpty == 1 ? column.Caption + "不能为空" : null;
            }
            // MaxLength of 0 or less sets no limit; length counts characters, not bytes.
            if (column.MaxLength > 0 && text.Length > column.MaxLength)
            {
                return string.Format("{0}长度不能超过{1}", column.Caption, column.MaxLength);
            }
            // Types are matched by substring: datetime, smalldatetime or date take the date
            // branch, and bigint, int or smallint take the number branch with the integer rule.
            string dataType = (column.DataType ?? string.Empty).ToLowerInvariant();
            if (dataType.Contains("date") || dataType.Contains("time"))
            {
                DateTime date;
                // Invariant culture accepts the yyyy-MM-dd HH:mm:ss text that CellText produces;
                // slash forms are read month first.
                if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return column.Caption + "不是日期";
                }
            }
            else if (dataType.Contains("int") || dataType.Contains("decimal") || dataType.Contains("numeric")
                || dataType.Contains("float") || dataType.Contains("money") || dataType.Contains("double"))
            {
                decimal number;
                // NumberStyles.Number allows a sign, a dot as decimal point and thousands commas;
                // AllowExponent adds forms like 1E+16.
                if (!decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out number))
                {
                    return column.Caption + "不是数字";
                }
                // Example: 3.0 passes as an integer, 3.5 fails.
                if (dataType.Contains("int") && number != decimal.Truncate(number))
                {
                    return column.Caption + "必须是整数";
                }
                // Negative 0：可为负数（金额）；2：一定为正数（数量）
                if (column.Negative == 2 && number <= 0)
                {
                    // Zero fails as well as negatives; any Negative value other than 2 sets no
                    // sign rule.
                    return column.Caption + "必须大于0";
                }
            }
            // Each non-space character of the template filter is forbidden; the first one found,
            // in filter order, is reported.
            if (!string.IsNullOrEmpty(filter))
            {
                foreach (char c in filter)
                {
                    if (!char.IsWhiteSpace(c) && text.IndexOf(c) >= 0)
                    {
                        return string.Format("{0}含有特殊字符“{1}”", column.Caption, c);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 写出工作簿：表头为模板列标题（不在模板中的列用列名，结果列为“导入结果”），返回写出的文件全名
        /// </summary>
        public static string WriteWorkbook(IWorkbook workbook, DataTable dt, XMLTable table, string path)
        {
            // A template without a name uses Import for the sheet and file name;
            // CreateSafeSheetName replaces characters Excel forbids in sheet names and shortens
            // long names.
            string title = string.IsNullOrEmpty(table.Name) ? "Import" : table.Name;
            ISheet sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(title));
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                string name = dt.Columns[c].ColumnName;
                string caption = name;
                // Any result column, whatever the template, is headed 导入结果.
                if (name == ResultColumn)
                {
                    caption = "导入结果";
                }
                else if (table.ColumnsData != null)
                {
                    // The lookup ignores case, and the first template column with that DataField
                    // gives the caption.
                    foreach (ColumnData column in table.ColumnsData)
                    {
                        if (string.Equals(column.DataField, name, StringComparison.OrdinalIgnoreCase))
                        {
                            caption = column.Caption;
                            break;
                        }
                    }
                }
                header.CreateCell(c).SetCellValue(caption);
            }
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    object value = dt.Rows[r][c];
                    // Every value is written as text, so numbers and dates come back as strings
                    // when the file is read again.
                    row.CreateCell(c).SetCellValue(value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            // Characters not allowed in file names become underscores, e.g. a/b becomes a_b.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                title = title.Replace(c, '_');
            }
            // The name is the title followed by a 17-digit time stamp down to milliseconds, which
            // keeps repeated exports apart; FileMode.Create overwrites a file of the same name.
            string fileName = Path.Combine(path, title + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".xls");
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
            return fileName;
        }
    }
}
