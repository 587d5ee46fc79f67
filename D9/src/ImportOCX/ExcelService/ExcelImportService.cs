/*
 * Applies the shared import rules for one template. ExcelToDataTable opens the uploaded workbook
 * by its file name and picks a sheet. It reads the sheet into a table of template fields plus a
 * result column, then checks every row. D9ExportExcel writes a table back out as a 2003 workbook
 * and returns its path relative to the site root.
 */
using System;
using System.Data;
using System.Web;
using D9.ImportOCX.Model;
using NPOI.SS.UserModel;

namespace D9.ImportOCX.ExcelService
{
    /// <summary>
    /// 按导入模板读取上传的Excel、导出Excel（导入页面、列配置导入页面用）
    /// </summary>
    public class ExcelImportService : ExcelHelper
    {
        private readonly XMLTable table;

        public ExcelImportService(XMLTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// 读取上传的Excel：列为模板字段加结果列，每行按模板检查，不通过的原因写在结果列
        /// </summary>
        /// <param name="excelFile">上传的文件</param>
        /// <param name="importType">1：补充 2：覆盖（只带Excel里有的列）</param>
        /// <param name="sheetName">工作表名，null为第一个工作表</param>
        /// <param name="includeEmptyRows">是否保留空行</param>
        /// <returns></returns>
        public DataTable ExcelToDataTable(HttpPostedFile excelFile, int importType, string sheetName, bool includeEmptyRows)
        {
            IWorkbook workbook = CreateWorkBook(GetExcelType(excelFile.FileName), excelFile.InputStream);
            // If GetSheet finds no sheet of that name and gives null, SheetToTable reports the
            // sheet as having no template columns.
            ISheet sheet = string.IsNullOrEmpty(sheetName) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName);
            DataTable dt = ImportSheetRules.SheetToTable(sheet, table, importType, includeEmptyRows);
            // The pass/fail value is dropped here; callers read each row's result column instead.
            ImportSheetRules.CheckRows(dt, table);
            return dt;
        }

        /// <summary>
        /// 导出Excel（2003格式）到path目录，返回文件相对网站根目录的路径
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="path">导出目录</param>
        /// <returns></returns>
        public string D9ExportExcel(DataTable dt, string path)
        {
            string fileName = ImportSheetRules.WriteWorkbook(CreateWorkBook(2003), dt, table, path);
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Example: base directory C:\site\ and file C:\site\Export\a.xls give Export/a.xls; a
            // path outside the base directory is kept whole, with backslashes turned into slashes.
            if (fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(baseDir.Length);
            }
            return fileName.Replace('\\', '/').TrimStart('/');
        }
    }
}
