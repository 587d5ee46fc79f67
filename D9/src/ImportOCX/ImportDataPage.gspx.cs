/*
 * Serves the web page for importing Excel data into the database, chosen by an import type number
 * that selects an embedded XML template. Initialize loads that template into the session and a
 * static fallback, and hands the page a random cache id. The client then calls LoadExcel to parse
 * an uploaded workbook into a DataTable kept in ImportDataCache under that id. Next it calls
 * ImportData to run the template's stored procedure and write a message into each row's "result"
 * column. ExportExcel writes the cached rows to a file under ImportOCX\ResultExcel, and
 * DeleteFiles removes such a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using D9.ImportOCX.Model;
using D9.Model;
using D9.ImportOCX.ExcelService;
using System.Text.RegularExpressions;

namespace D9.ImportOCX
{
    /// <summary>
    /// Page reached through the login-required attribute; its web methods depend on Initialize
    /// having stored a template for the current session, since each one reads CurrentXmlTable()[0].
    /// </summary>
    [NeedLogin]
    public class ImportDataPage : Page<ImportDataPageParams>
    {
        //模板配置
        public static List<XMLTable> xmltable = new List<XMLTable>();

        /// <summary>
        /// Created lazily by GetXmlTabel and then reused for every later call on the same page
        /// instance.
        /// </summary>
        private XMLOper xmlOper;

        /// <summary>
        /// Resolves the template for pageParams.ImportType, publishes it to the view, and prepares
        /// the cache id and pager data source that the later web methods use.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Unknown import types give "", which skips loading and leaves an empty XMLTable and
            // an empty title in the context.
            string xmlname = getXMLName(pageParams.ImportType);
            XMLTable config = new XMLTable();
            string title = "";
            if (xmlname != "")
            {
                List<XMLTable> tables = GetXmlTabel("D9.ImportOCX.XMLFiles." + xmlname);
                xmltable = tables;
                // The session copy lets each user keep their own template; the static field is
                // assigned as well and serves as the fallback in CurrentXmlTable.
                HttpContext.Current.Session[XmlTableSessionKey] = tables;
                // GetXmlTabel always returns a list with exactly one table, so index 0 is the
                // whole template.
                config = tables[0];
                title = tables[0].Name;
            }
            Context["ImportType"] = pageParams.ImportType;
            Context["config"] = config;
            Context["title"] = RemoveSpecialCharacter(title);
            // Seeding from a fresh Guid hash gives each page load its own sequence; Next(0, 99999)
            // yields an id from 0 to 99998 that keys ImportDataCache.
            Random ra = new Random(Guid.NewGuid().GetHashCode());
            Context["ImportCacheId"] = ra.Next(0, 99999);
            // The pager source is built from the same page parameters, so the grid shows the rows
            // that LoadExcel and ImportData store.
            Context["ExcelData"] = new ImportPagerDataSource(this.pageParams);
        }

        /// <summary>
        /// Key of this page's template in session state; it differs from the key used by
        /// ImportGridColumn, so the two pages do not overwrite each other's template.
        /// </summary>
        private const string XmlTableSessionKey = "ImportDataPage.xmltable";

        //当前会话的模板配置
        private List<XMLTable> CurrentXmlTable()
        {
            // Falls back to the static list when the session holds no template of this page, for
            // example when Initialize has not yet run in this session.
            List<XMLTable> tables = HttpContext.Current.Session[XmlTableSessionKey] as List<XMLTable>;
            return tables ?? xmltable;
        }

        /// <summary>
        /// Strips from the text every character listed in the bracketed character class, including
        /// spaces, and upper-cases the rest; Initialize uses it for the page title.
        /// </summary>
        public static string RemoveSpecialCharacter(string hexData)
        {
            // The pattern is a single character class, so each listed character is removed
            // wherever it occurs, one at a time, and a null input throws.
            return Regex.Replace(hexData, @"[ \[ \] \^ \-_*×――(^)$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;""‘’“”-]", "").ToUpper();
        }
        /// <summary>
        /// 导出页面数据
        /// </summary>
        /// <param name="ExcelPath"></param>
        /// <param name="ImportCacheId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string ExportExcel(string ExcelPath, string ImportCacheId)
        {
            // Output folder under the application base directory; it is created on first use so
            // that D9ExportExcel can write into it.
            string path = AppDomain.CurrentDomain.BaseDirectory + "ImportOCX\\ResultExcel\\";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // Exports whatever table is cached under ImportCacheId, including the "result" column
            // after ImportData, and returns the string that D9ExportExcel produces.
            return new ExcelImportService(CurrentXmlTable()[0]).D9ExportExcel(ImportDataCache.GetData(ImportCacheId), path);
        }

        /// <summary>
        /// Stream转换成文件
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="fileName"></param>
        private static void SaveToFile(System.IO.MemoryStream ms, string fileName)
        {
            // FileMode.Create truncates an existing file of the same name, so the stream's bytes
            // replace it completely.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                byte[] data = ms.ToArray();
                fs.Write(data, 0, data.Length);
                fs.Flush();
                data = null;
            }
        }
        /// <summary>
        /// 判断文件是否被占用
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileInUse(string fileName)
        {
            // Starts as true, so any failure to open, including a missing file or a denied access,
            // is reported as in use.
            bool inUse = true;
            System.IO.FileStream fs = null;
            try
            {
                // FileShare.None asks for exclusive access, which fails while another handle is
                // open on the file.
                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                // Reached only when the exclusive open succeeded; the finally block then closes
                // the handle again.
                inUse = false;
            }
            catch (Exception) { }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return inUse;
        }

        /// <summary>
        /// 读取excel文件中数据
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo LoadExcel(D9.ImportOCX.Model.ExcelFileInfo fileInfo)
        {
            ResultInfo res = new ResultInfo();
            // The extension is compared in lower case, so ".XLS" and ".Xlsx" pass, while any other
            // extension throws before the content is read.
            if (System.IO.Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xlsx" &&
                    System.IO.Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xls")
            {
                throw new NotSupportedException("请选择Excel文件！");
            }
            else if (fileInfo.ExcelFile.ContentLength == 0)
            {
                throw new NotSupportedException("上传的文件不存在或没有内容！");
            }
            else
            {
                // Mode 1 is passed on to ExcelToDataTable; mode 2 is chosen by the file name
                // alone.
                int type = 1;       //补充
                // IndexOf must be greater than 0, so "库存覆盖.xls" gives 2 and mode 2, while a name
                // that begins with the marker gives 0 and stays in mode 1.
                if (fileInfo.ExcelFile.FileName.IndexOf("覆盖") > 0)
                {
                    type = 2;       //覆盖
                }
                // Parses the workbook against the session's template; the resulting table is what
                // ImportData and ExportExcel later read from the cache.
                System.Data.DataTable dt = new ExcelImportService(CurrentXmlTable()[0]).ExcelToDataTable(fileInfo.ExcelFile, type, null, false);
                // Stores the table under the id the client received from Initialize; later calls
                // must pass the same id to find it.
                ImportDataCache.Add(fileInfo.ImportCacheId, dt);
            }
            return res;
        }
        /// <summary>
        /// 导入Excel中数据
        /// </summary>
        /// <param name="ImportCacheId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo ImportData(string ImportCacheId)
        {
            ResultInfo res = new ResultInfo();
            // Reads the table that LoadExcel stored under this id, so LoadExcel must have run
            // first with the same id.
            System.Data.DataTable dt = ImportDataCache.GetData(ImportCacheId);
            // The stored procedure name comes from the template's StoreName attribute and receives
            // the whole table at once.
            ImportDataService ids = new ImportDataService(dt, CurrentXmlTable()[0].StoreName);
            List<ImportResult> result = ids.ExecProc();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Rows beyond the number of results reuse the last result: with 5 rows and 3
                // results, rows 3 and 4 show result[2]; an empty result list makes the index -1
                // and throws.
                ImportResult r = result[Math.Min(i, result.Count - 1)];
                // Writes into the "result" column of the cached table, which the table must
                // already have; an empty errmsg counts as success.
                dt.Rows[i]["result"] = string.IsNullOrEmpty(r.errmsg) ? "导入成功！" : r.errmsg;
            }
            // Puts the annotated table back so the grid and ExportExcel show the per-row outcome.
            ImportDataCache.Update(ImportCacheId, dt);
            return res;
        }
        /// <summary>
        /// xml配置信息读取
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public List<XMLTable> GetXmlTabel(string xmlPath)
        {
            // Only the first call creates the reader, so later calls on this instance read the
            // first document whatever xmlPath they pass.
            if (xmlOper == null)
            {
                xmlOper = new XMLOper(xmlPath);
            }
            List<XMLTable> tables = new List<XMLTable>();
            // Table attributes are read from every Table element but only the first value is used;
            // field attributes come from all Field elements in document order.
            List<string> Sources = xmlOper.getData<string>("ProfileImport/Tables/Table", "Source", false);
            List<string> Triggers = xmlOper.getData<string>("ProfileImport/Tables/Table", "StoreName", false);
            List<string> Targets = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Target", false);
            List<string> Captions = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Caption", false);
            List<int> MaxLengths = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "MaxLength", true);
            List<int> NotEmpties = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "NotEmpty", true);
            List<string> DataTypes = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "DataType", true);
            List<int> Negatives = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Negative", true);
            List<int> Uniques = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Unique", true);
            List<string> Filters = xmlOper.getData<string>("ProfileImport/Validations/SpecCharValidation", "SpecChar", false);
            List<string> PrimaryKeys = xmlOper.getData<string>("ProfileImport/PrimaryKeys/PrimaryKey", "Target", true);
            XMLTable xt = new XMLTable();
            // Indexing [0] throws when the template has no Table element or no SpecCharValidation
            // element.
            xt.Name = Sources[0];
            xt.StoreName = Triggers[0];
            xt.Filter = Filters[0];
            xt.PrimaryKeys = PrimaryKeys;
            List<ColumnData> scd = new List<ColumnData>();
            // Captions sets the field count; every other per-field list is read at the same index
            // and must hold at least as many entries, or the loop throws.
            for (int index = 0; index < Captions.Count; index++)
            {
                ColumnData sc = new ColumnData();
                sc.Caption = Captions[index];
                sc.DataField = Targets[index];
                sc.MaxLength = MaxLengths[index];
                sc.NotEmpty = NotEmpties[index];
                sc.DataType = DataTypes[index];
                sc.Negative = Negatives[index];
                sc.Unique = Uniques[index];
                scd.Add(sc);
            }
            xt.ColumnsData = scd;
            tables.Add(xt);
            return tables;
        }
        /// <summary>
        /// 获取xml文件名
        /// </summary>
        /// <param name="ImportType"></param>
        /// <returns></returns>
        private string getXMLName(int ImportType)
        {
            // Maps the import type to an embedded XML template name; any type outside 1 to 31
            // returns "", which Initialize treats as no template.
            string xmlstr = "";
            switch (ImportType)
            {
                case 1:
                    xmlstr = "部门模板.xml";
                    break;
                case 2:
                    xmlstr = "财务项目模板.xml";
                    break;
                case 3:
                    xmlstr = "采购入库单导入模板.xml";
                    break;
                case 4:
                    xmlstr = "仓库模板.xml";
                    break;
                case 5:
                    xmlstr = "地区模板.xml";
                    break;
                case 6:
                    xmlstr = "登录限制模板.xml";
                    break;
                case 7:
                    xmlstr = "会员卡模板.xml";
                    break;
                case 8:
                    xmlstr = "货位模板.xml";
                    break;
                case 9:
                    xmlstr = "价格跟踪模板.xml";
                    break;
                case 10:
                    xmlstr = "库存上下限模板.xml";
                    break;
                case 11:
                    xmlstr = "期初库存商品导入模板.xml";
                    break;
                case 12:
                    xmlstr = "期初库存序列号导入模板.xml";
                    break;
                case 13:
                    xmlstr = "期初收入支出导入模板.xml";
                    break;
                case 14:
                    xmlstr = "期初现金银行导入模板.xml";
                    break;
                case 15:
                    xmlstr = "期初应收应付导入模板.xml";
                    break;
                case 16:
                    xmlstr = "商品对应关系设置导入.xml";
                    break;
                case 17:
                    xmlstr = "商品对应关系设置导入1.xml";
                    break;
                case 18:
                    xmlstr = "商品基本信息导入.xml";
                    break;
                case 19:
                    xmlstr = "商品默认仓位导入模板.xml";
                    break;
                case 20:
                    xmlstr = "属性模板1.xml";
                    break;
                case 21:
                    xmlstr = "属性模板2.xml";
                    break;
                case 22:
                    xmlstr = "往来单位模板.xml";
                    break;
                case 23:
                    xmlstr = "往来单位商品编号模板.xml";
                    break;
                case 24:
                    xmlstr = "物价模板.xml";
                    break;
                case 25:
                    xmlstr = "销售出库单导入模板.xml";
                    break;
                case 26:
                    xmlstr = "职员模板.xml";
                    break;
                case 27:
                    xmlstr = "商品基本信息覆盖导入.xml";
                    break;
                case 28:
                    xmlstr = "往来单位覆盖导入模板.xml";
                    break;
                case 29:
                    xmlstr = "商品类型导入模板.xml";
                    break;
                case 30:
                    xmlstr = "商品交易单位模板.xml";
                    break;
                case 31:
                    xmlstr = "盘点单导入模板.xml";
                    break;
            }

            // Result is appended to the "D9.ImportOCX.XMLFiles." resource prefix by Initialize.
            return xmlstr;
        }

        /// <summary>
        /// Web method that tells the client which Excel template file belongs to an import type;
        /// unknown types return "".
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string getExcelName(int ImportType)
        {
            string xmlstr = "";
            switch (ImportType)
            {
                case 1:
                    xmlstr = "部门模板.xls";
                    break;
                case 2:
                    xmlstr = "财务项目模板.xls";
                    break;
                case 3:
                    xmlstr = "采购入库单导入模板.xls";
                    break;
                case 4:
                    xmlstr = "仓库模板.xls";
                    break;
                case 5:
                    xmlstr = "地区模板.xls";
                    break;
                case 6:
                    xmlstr = "登录限制模板.xls";
                    break;
                case 7:
                    xmlstr = "会员卡模板.xls";
                    break;
                case 8:
                    xmlstr = "货位模板.xls";
                    break;
                case 9:
                    xmlstr = "价格跟踪模板.xls";
                    break;
                case 10:
                    xmlstr = "库存上下限模板.xls";
                    break;
                case 11:
                    xmlstr = "期初库存商品导入模板.xls";
                    break;
                case 12:
                    xmlstr = "期初库存序列号导入模板.xls";
                    break;
                case 13:
                    xmlstr = "期初项目导入模板.xls";
                    break;
                // Types 13 and 14 both map to the same Excel file, although their XML templates
                // differ.
                case 14:
                    xmlstr = "期初项目导入模板.xls";
                    break;
                case 15:
                    xmlstr = "期初应收应付导入模板.xls";
                    break;
                case 16:
                    xmlstr = "商品对应关系设置模板.xls";
                    break;
                case 17:
                    xmlstr = "商品对应关系设置模板1.xls";
                    break;
                case 18:
                    xmlstr = "商品基本信息导入模板.xls";
                    break;
                case 19:
                    xmlstr = "商品默认仓位导入模板.xls";
                    break;
                case 20:
                    xmlstr = "属性模板1.xls";
                    break;
                case 21:
                    xmlstr = "属性模板2.xls";
                    break;
                case 22:
                    xmlstr = "往来单位模板.xls";
                    break;
                case 23:
                    xmlstr = "往来单位商品编号模板.xls";
                    break;
                case 24:
                    xmlstr = "物价模板.xls";
                    break;
                case 25:
                    xmlstr = "销售出库单导入模板.xls";
                    break;
                case 26:
                    xmlstr = "职员模板.xls";
                    break;
                case 27:
                    xmlstr = "商品基本信息覆盖导入.xls";
                    break;
                case 28:
                    xmlstr = "往来单位覆盖导入模板.xls";
                    break;
                case 29:
                    xmlstr = "商品类型导入模板.xls";
                    break;
                case 30:
                    xmlstr = "商品交易单位模板.xls";
                    break;
                case 31:
                    xmlstr = "盘点单导入模板.xls";
                    break;
            }

            return xmlstr;
        }

        /// <summary>
        /// 删除生成的文件
        /// </summary>
        /// <param name="path"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public void DeleteFiles(string path)
        {
            // GetFullPath normalizes the base directory before the separator check below.
            string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // Ensures the base ends with a separator so the concatenated folder names form a
            // proper path.
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." segments, so "ImportOCX\ResultExcel\..\x.xls" becomes a
            // path outside the result folder before the check.
            string fullPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + path);
            // The trailing separator makes the prefix match only files inside ResultExcel, not a
            // sibling such as "ResultExcel2".
            string resultDir = baseDir + "ImportOCX" + System.IO.Path.DirectorySeparatorChar + "ResultExcel" + System.IO.Path.DirectorySeparatorChar;
            // Compared without regard to case, matching how Windows treats paths; anything outside
            // the folder throws ArgumentException.
            if (!fullPath.StartsWith(resultDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("path");
            }
            // File.Delete does not throw when the file is already gone.
            System.IO.File.Delete(fullPath);
        }
    }
}
