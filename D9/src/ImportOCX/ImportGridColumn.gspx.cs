/*
 * Serves an import page for grid-column and related configuration data, with the template chosen
 * by DataTypeChange instead of by the page parameters. Initialize loads the column template into
 * the session and a static fallback and issues a Guid as cache id. LoadExcel parses an uploaded
 * workbook into ImportDataCache, and ImportData runs the template's stored procedure and annotates
 * each row. ExportExcel writes the current column configuration, read from the database by import
 * type, to an Excel file, and DeleteFiles removes a file from the result folder.
 */
using Galbenia.Web.Script;
using D9.Common;
using D9.ImportOCX.Model;


using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using D9.Model;
using System.Data;
using D9.ImportOCX.ExcelService;

namespace D9.ImportOCX
{
    /// <summary>
    /// 列配置模板
    /// </summary>
    [NeedLogin]
    public class ImportGridColumn : Page<ImportDataPageParams>
    {
        //模板配置
        public static List<XMLTable> xmltable = new List<XMLTable>();
        /// <summary>
        /// Created on the first GetXmlTabel call and reused afterwards, so later calls on the same
        /// instance reread the first document.
        /// </summary>
        private XMLOper xmlOper;
        /// <summary>
        /// Always starts with the column template; the client can switch templates afterwards
        /// through DataTypeChange.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Returns a one-element list, so tables[0] is the whole template.
            List<XMLTable> tables = GetXmlTabel("D9.ImportOCX.XMLFiles.列配置模板.xml");
            xmltable = tables;
            System.Web.HttpContext.Current.Session[XmlTableSessionKey] = tables;
            Context["config"] = tables[0];
            // A Guid is used as cache id here, while ImportDataPage uses a random number.
            Context["ImportCacheId"] = Guid.NewGuid();
            Context["ExcelData"] = new ImportPagerDataSource(this.pageParams);
        }

        private const string XmlTableSessionKey = "ImportGridColumn.xmltable";

        //当前会话的模板配置
        private List<XMLTable> CurrentXmlTable()
        {
            // Reads under this page's own session key and falls back to the static list when the
            // session holds nothing.
            List<XMLTable> tables = System.Web.HttpContext.Current.Session[XmlTableSessionKey] as List<XMLTable>;
            return tables ?? xmltable;
        }

        /// <summary>
        /// 导入类型选择
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public XMLTable DataTypeChange(int type)
        {
            // Types 0 to 3 choose a template; any other value leaves the name empty and returns
            // null without touching the session.
            string xmlname = "";
            switch (type)
            {
                case 0:
                    xmlname = "列配置模板.xml";
                    break;
                case 1:
                    xmlname = "自定义公式模板.xml";
                    break;
                case 2:
                    xmlname = "查询方案模板.xml";
                    break;
                case 3:
                    xmlname = "单据自定义模板.xml";
                    break;
            }
            if (xmlname != "")
            {
                List<XMLTable> tables = GetXmlTabel("D9.ImportOCX.XMLFiles." + xmlname);
                xmltable = tables;
                System.Web.HttpContext.Current.Session[XmlTableSessionKey] = tables;
                return tables[0];
            }
            // Null signals an unknown type to the client, and the previous template stays in
            // effect.
            return null;
        }
        /// <summary>
        /// Excel数据导入
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo LoadExcel(D9.ImportOCX.Model.ExcelFileInfo fileInfo)
        {
            ResultInfo res = new ResultInfo();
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
                int type = 1;       //补充
                // Greater than 0 means the marker must occur after the first character; a name
                // starting with it keeps mode 1.
                if (fileInfo.ExcelFile.FileName.IndexOf("覆盖") > 0)
                {
                    type = 2;       //覆盖
                }
                // Uses the template last stored in this session, so a DataTypeChange call changes
                // how later uploads are parsed.
                DataTable dt = new ExcelImportService(CurrentXmlTable()[0]).ExcelToDataTable(fileInfo.ExcelFile, type, null, false);
                ImportDataCache.Add(fileInfo.ImportCacheId, dt);
            }
            return res;
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="ImportCacheId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo ImportData(string ImportCacheId)
        {
            ResultInfo res = new ResultInfo();
            DataTable dt = ImportDataCache.GetData(ImportCacheId);
            ImportDataService ids = new ImportDataService(dt, CurrentXmlTable()[0].StoreName);
            List<ImportResult> result = ids.ExecProc();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Rows past the end of the result list reuse the last result; an empty list gives
                // index -1 and throws.
                ImportResult r = result[Math.Min(i, result.Count - 1)];
                dt.Rows[i]["result"] = string.IsNullOrEmpty(r.errmsg) ? "导入成功！" : r.errmsg;
            }
            ImportDataCache.Update(ImportCacheId, dt);
            return res;
        }

        /// <summary>
        /// 导出页面数据
        /// </summary>
        /// <param name="importtype"></param>
        /// <param name="ImportCacheId"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string ExportExcel(int importtype, string ImportCacheId)
        {
            DataTable resultdt = new DataTable();
            // The helper is disposed as soon as the table is read, before any file work begins.
            using (DbHelper helper = new DbHelper(D9.BLL.SessionManager.ConnectionString))
            {
                resultdt = D9.BLL.GridConfig.ImportGridColumnBLL.GetGridColumnTable(importtype, helper);
            }

            string path = System.AppDomain.CurrentDomain.BaseDirectory + "ImportOCX\\ResultExcel\\";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }


            // The exported rows come from the database query for importtype, not from
            // ImportDataCache.
            return new ExcelImportService(CurrentXmlTable()[0]).D9ExportExcel(resultdt, path);
        }

        /// <summary>
        /// 删除生成的文件
        /// </summary>
        /// <param name="path"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public void DeleteFiles(string path)
        {
            string baseDir = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses ".." segments before the prefix test, so a relative path
            // cannot leave the folder after the check.
            string fullPath = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + path);
            string resultDir = baseDir + "ImportOCX" + System.IO.Path.DirectorySeparatorChar + "ResultExcel" + System.IO.Path.DirectorySeparatorChar;
            // The prefix ends with a separator and is compared without regard to case; paths
            // outside ResultExcel throw.
            if (!fullPath.StartsWith(resultDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("path");
            }
            System.IO.File.Delete(fullPath);
        }

        /// <summary>
        /// xml配置信息读取
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public List<XMLTable> GetXmlTabel(string xmlPath)
        {
            // Because the reader is kept, a DataTypeChange call made on the same instance as
            // Initialize would read the column template again.
            if (xmlOper == null)
            {
                xmlOper = new XMLOper(xmlPath);
            }
            List<XMLTable> tables = new List<XMLTable>();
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
            xt.Name = Sources[0];
            xt.StoreName = Triggers[0];
            xt.Filter = Filters[0];
            xt.PrimaryKeys = PrimaryKeys;
            List<ColumnData> scd = new List<ColumnData>();
            // Captions sets the field count; the other per-field lists are read at the same index
            // and must be at least as long.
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
    }
}
