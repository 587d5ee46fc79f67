/*
 * Offers the shared import rules, bound to one template, to the newer import page as separate
 * steps. The page gets a sheet from the upload and shows its header mapping, then reads the sheet
 * into a table. Later it sends edited data back to be completed and checked, or exports it.
 * Reading and checking are separate calls, so ExcelToDataTable leaves the result column empty
 * until FilterData runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using D9.ImportOCX.Model;
using D9.Model.BaseInfo;
using NPOI.SS.UserModel;

namespace D9.ImportOCX.ExcelService
{
    /// <summary>
    /// 新导入页面：读取上传的Excel、取表头、补全与检查页面传回的数据、导出Excel
    /// </summary>
    public class NewExcelService : NewExcelHelper
    {
        private readonly XMLTable table;

        public NewExcelService(XMLTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// 上传的Excel中的工作表
        /// </summary>
        /// <param name="excelFile">上传的文件</param>
        /// <param name="sheetName">工作表名，null为第一个工作表</param>
        /// <returns></returns>
        public ISheet GetSheet(HttpPostedFile excelFile, string sheetName)
        {
            IWorkbook workbook = CreateWorkBook(GetExcelType(excelFile.FileName), excelFile.InputStream);
            return string.IsNullOrEmpty(sheetName) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName);
        }

        /// <summary>
        /// 表头：Excel的每个列标题（DataName）对应的模板列（DataField、Caption、MaxLength，不在模板中的列DataField为空）
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headerRow">表头行，null为第一个有模板列的行</param>
        /// <returns></returns>
        public List<ImportColumnModel> GetDicHead(ISheet sheet, IRow headerRow)
        {
            List<ImportColumnModel> list = new List<ImportColumnModel>();
            // A header row passed in is used as is; otherwise the first row with a template column
            // is searched for, and a null sheet or no match gives an empty list.
            IRow header = headerRow ?? (sheet == null ? null : ImportSheetRules.FindHeaderRow(sheet, table));
            if (header == null)
            {
                return list;
            }
            foreach (ICell cell in header.Cells)
            {
                string text = ImportSheetRules.CellText(cell);
                // Blank header cells are skipped, so list positions differ from Excel column
                // positions when there are gaps.
                if (text.Length == 0)
                {
                    continue;
                }
                ColumnData column = ImportSheetRules.FindColumn(table, text);
                ImportColumnModel model = new ImportColumnModel();
                model.DataName = text;
                // Headers outside the template stay in the list with an empty DataField and their
                // own text as caption. Two headers matching the same template column both appear
                // here, while MapHeader reads only the first.
                model.DataField = column == null ? string.Empty : column.DataField;
                model.Caption = column == null ? text : column.Caption;
                model.MaxLength = column == null ? 0 : column.MaxLength;
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// 工作表读成DataTable：列为模板字段加结果列；缺少必填列的Excel不能导入
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="importType">1：补充 2：覆盖（只带Excel里有的列）</param>
        /// <param name="includeEmptyRows">是否保留空行</param>
        /// <returns></returns>
        public DataTable ExcelToDataTable(ISheet sheet, int importType, bool includeEmptyRows)
        {
            return ImportSheetRules.SheetToTable(sheet, table, importType, includeEmptyRows);
        }

        /// <summary>
        /// 页面传回的数据补全：补上缺少的模板列（覆盖导入除外）和结果列，空值为""
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="importType">2：覆盖，其他：补充</param>
        /// <param name="includeEmptyRows">是否保留空行</param>
        /// <returns></returns>
        public DataTable DataTableDataFill(DataTable dt, int importType, bool includeEmptyRows)
        {
            // FillTable changes the table passed in and returns that same table.
            return ImportSheetRules.FillTable(dt, table, importType, includeEmptyRows);
        }

        /// <summary>
        /// 按模板检查数据，不通过的原因写在结果列；全部通过返回true
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool FilterData(DataTable dt)
        {
            return ImportSheetRules.CheckRows(dt, table);
        }

        /// <summary>
        /// 导出Excel（2003格式）到path目录，返回文件名
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="path">导出目录</param>
        /// <returns></returns>
        public string D9ExportExcel(DataTable dt, string path)
        {
            // Only the file name is returned, not a site-relative path, so the caller must know
            // the export directory.
            return Path.GetFileName(ImportSheetRules.WriteWorkbook(CreateWorkBook(2003), dt, table, path));
        }
    }
}
