/*
 * Serves an Excel import screen: Initialize maps the ImportType parameter to an XML template,
 * parses it into a one-element XMLTable list kept in the session and in a static fallback, and
 * publishes the config, title and a random cache id to the view. LoadExcel reads an uploaded
 * workbook, stores its header columns per session id and caches the sheet as a DataTable.
 * GetColumnList returns those headers. CheckImportData and ImportData turn posted rows into a
 * DataTable, fill it through NewExcelService, then validate it or run the template's stored
 * procedure. Initialize must run in a session first, because every later method indexes
 * CurrentXmlTable()[0].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Runtime.InteropServices;

using D9.BLL;
using D9.Common;
using D9.Model;
using Galbenia.Web.Script;

using D9.ImportOCX.ExcelService;
using D9.ImportOCX.Model;
using D9.Model.BaseInfo;
using System.Text.RegularExpressions;

using Galbenia.Web.Ajax;

using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace D9.ImportOCX
{
    [NeedLogin]
    public class NewImportDataPage : Page<ImportDataPageParams>
    {
        //xml实体对象：如材料入库入库单
        public static List<XMLTable> xmltable = new List<XMLTable>();
        /// <summary>
        /// Created on the first GetXmlTabel call and reused afterwards, so later calls on the same
        /// instance read the file given the first time.
        /// </summary>
        private XMLOper xmlOper;

        public override void Initialize()
        {
            base.Initialize();
            // getXMLName returns "" for any type outside 1 to 36; then no template is loaded,
            // config stays an empty XMLTable and the title is empty.
            string name = getXMLName(pageParams.ImportType);
           XMLTable xml = new XMLTable();
            string TableTitle = "";
            if (name != "")
            {
                // 加载xml文件
                List<XMLTable> tables = GetXmlTabel("D9.ImportOCX.XMLFiles." + name);
                xmltable = tables;
                // Storing the list in the session as well lets later web-method calls from this
                // session read their own template instead of the static list, which another
                // session may have overwritten.
                HttpContext.Current.Session[XmlTableSessionKey] = tables;
                // GetXmlTabel always returns exactly one table, so index 0 is the whole template.
                xml = tables[0];
                TableTitle = tables[0].Name;
            }
            // Both spellings of the template suffix are removed so that only the subject name is
            // left in the title.
            TableTitle = TableTitle.Replace("导入模板", "").Replace("导入模版", "");
            Context["ImportType"] = pageParams.ImportType;
            // 导入条件XML
            Context["config"] = xml;

            // 导入标题
            Context["title"] = RemoveSpecialCharacter(TableTitle);

            //初始化导入对象缓存id
            Random r = new Random(Guid.NewGuid().GetHashCode());
            Context["ImportCacheId"] = r.Next(0, 99999);

            Context["ExcelData"] = new ExcelService.ImportPagerDataSource(pageParams);
        }

        /// <summary>
        /// Session key under which Initialize stores the parsed template list for CurrentXmlTable.
        /// </summary>
        private const string XmlTableSessionKey = "NewImportDataPage.xmltable";

        //当前会话的xml实体对象
        private List<XMLTable> CurrentXmlTable()
        {
            // The "as" cast yields null when the key is missing or holds another type, and then
            // the static list is used.
            List<XMLTable> tables = HttpContext.Current.Session[XmlTableSessionKey] as List<XMLTable>;
            return tables ?? xmltable;
        }

        /// <summary>
        /// 除去一些字符
        /// </summary>
        /// <param name="hexData"></param>
        /// <returns></returns>
        public static string RemoveSpecialCharacter(string hexData)
        {
            // Deletes every character in the class (space, brackets, caret, hyphen, underscore and
            // a set of ASCII and full-width punctuation) and upper-cases the rest; for example
            // "ab-c (x)" becomes "ABCX".
            return System.Text.RegularExpressions.Regex.Replace(hexData, @"[ \[ \] \^ \-_*×――(^)$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\""‘’“”-]", "").ToUpper();
        }

        #region  一些常规方法

        /// <summary>
        /// 本地excel导出
        /// </summary>
        /// <param name="ExcelPath"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public string ExportExcel(string ExcelPath,object[] list)
        {
            DataTable dt = ConvertToDataTable(list);
            // Output folder under the application base directory, created on demand; the method
            // returns whatever D9ExportExcel returns for the table written there.
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "ImportOCX\\ResultExcel\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

             return new ExcelService.NewExcelService(CurrentXmlTable()[0]).D9ExportExcel(dt, path);
        }

        /// <summary>
        /// FileMode.Create truncates any existing file; ToArray copies the whole stream buffer
        /// regardless of the stream's current Position.
        /// </summary>
        private static void SaveToFile(System.IO.MemoryStream ms, string fileName)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                byte[] data = ms.ToArray();
                fs.Write(data, 0, data.Length);
                fs.Flush();
                data = null;
            }
        }

        /// <summary>
        /// Reports in-use by failing to open the file exclusively with FileShare.None; any
        /// exception, including a missing file or denied access, leaves the result true.
        /// </summary>
        public static bool IsFileInUse(string fileName)
        {
            bool inUse = true;
            System.IO.FileStream fs = null;
            try
            {

                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                System.IO.FileShare.None);

                inUse = false;

            }
            catch (Exception)
            {
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return inUse;//true表示正在使用,false没有使用
        }


        /// <summary>
        /// 加载Excel
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo LoadExcel(ExcelFileInfo fileInfo)
        {

            ResultInfo resultData = new ResultInfo();
            // The extension is lower-cased before comparing, so "Data.XLSX" passes while ".csv" is
            // rejected.
            if (Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xls")
                throw new NotSupportedException("请选择Excel文件！");

            if (fileInfo.ExcelFile.ContentLength == 0)
                throw new NotSupportedException("上传的文件不存在或没有内容！");

           ExcelService.NewExcelService excelService = new ExcelService.NewExcelService(CurrentXmlTable()[0]);

            ISheet sheet = excelService.GetSheet(fileInfo.ExcelFile, null);

            // The header row of the sheet drives column mapping; an empty or null list is treated
            // the same as an empty upload.
            List<ImportColumnModel> list = excelService.GetDicHead(sheet, null);
            if (list == null || list.Count <= 0)
                throw new NotSupportedException("上传的文件不存在或没有内容！");

            //获取列名
            lock (modelDic)
            {
            if (modelDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
            {
                modelDic.Remove(HttpContext.Current.Session.SessionID.ToString());
            }
            modelDic.Add(HttpContext.Current.Session.SessionID.ToString(), list);
            }

            //默认增加   1增加  2覆盖
            int ImportType = 1;
            // IndexOf must be greater than 0, so the word counts only when at least one character
            // precedes it: "商品覆盖.xls" gives index 2 and mode 2.
            if(fileInfo.ExcelFile.FileName.IndexOf("覆盖") > 0)
            {
                ImportType = 2;
            }
            DataTable dt = excelService.ExcelToDataTable(sheet, ImportType,false);

            // The table is cached under the id sent with the upload, then also returned to the
            // caller.
            ImportDataCache.Add(fileInfo.ImportCacheId, dt);
            resultData.Data = dt;
            return resultData;
        }


        /// <summary>
        /// 获取列表头
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<ImportColumnModel> GetColumnList()
        {
            // Locked for the same shared-dictionary reason as in LoadExcel; returns null when this
            // session has not uploaded a file yet.
            lock (modelDic)
            {
            if (!modelDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
            {
                return null;
            }
            List<ImportColumnModel> list = new List<ImportColumnModel>();
            // TryGetValue replaces the freshly created list with the stored one; under the lock
            // the key cannot vanish between ContainsKey and this read.
            modelDic.TryGetValue(HttpContext.Current.Session.SessionID.ToString(), out list);
            return list;
            }
        }


        /// <summary>
        /// Maps a session id to the header columns of that session's last upload; it is shared by
        /// all page instances.
        /// </summary>
        private static Dictionary<string, List<ImportColumnModel>> modelDic = new Dictionary<string, List<ImportColumnModel>>();


        #region 导入前预处理
        /// <summary>
        /// 导入预处理
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckImportData(object[] list)
        {
            // Rows come back from the client as HashObjects and become an all-string table.
            DataTable dt = ConvertToDataTable(list);

            NewExcelService service = new ExcelService.NewExcelService(CurrentXmlTable()[0]);

            // The filled table returned by the service replaces the posted one before validation.
            dt = service.DataTableDataFill(dt, 0,false);
          
            ResultInfo resultData = new ResultInfo();
            // A failed check sets Code to -1 but still returns the table, so the caller receives
            // the rows together with the failure code.
            if (!service.FilterData(dt))
                resultData.Code = -1; //验证不通过

            resultData.Data = dt;
            return resultData;
        }
        #endregion


        #region 数据导入
        [WebMethod]
        public ResultInfo ImportData(object[] list)
        {
            DataTable dt =  ConvertToDataTable(list);
        
            List<XMLTable> tables = CurrentXmlTable();
            ExcelService.NewExcelService service = new ExcelService.NewExcelService(tables[0]);

            dt = service.DataTableDataFill(dt, 0, false);

            ResultInfo resultData = new ResultInfo();
            // The template's StoreName names the procedure that ImportDataService runs over the
            // filled table.
            ImportDataService importService = new ImportDataService(dt, tables[0].StoreName);
            List<ImportResult> results = importService.ExecProc();
            // With a single result only row 0 receives the message; otherwise results are matched
            // to rows by position, so there must be at least one result per row and the table must
            // already have a "result" column.
            if(results.Count == 1)
            {
                // An empty errmsg counts as success, and the success text is written instead.
                dt.Rows[0]["result"] = string.IsNullOrEmpty(results[0].errmsg) ? "导入成功！" : results[0].errmsg;
            }
            else
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dt.Rows[i]["result"] = string.IsNullOrEmpty(results[i].errmsg) ? "导入成功！" : results[i].errmsg;
                }
            }
            resultData.Data = dt;
            return resultData;
           
        }
        #endregion

        #endregion

        /// <summary>
        /// 参数类型装换为DataTable
        /// </summary>
        /// <param name="jsArray"></param>
        /// <returns></returns>
        public DataTable ConvertToDataTable(object[] jsArray)
        {
            // Empty input, or a first element that is not a non-empty HashObject, returns a table
            // with no columns and no rows.
            DataTable dt = new DataTable();
            if (jsArray == null || jsArray.Length == 0)
            {
                return dt;//创建空表返回
            }
            //第一步：获取基础数据：用第一行数据创建出表结构
            HashObject jsObj1 = jsArray[0] as HashObject;
            if (jsObj1 == null || jsObj1.Count <= 0)
            {
                return dt;
            }

            //HashObject相同Key数据会覆盖 所以要参数导入值类型要为List<HashObject> 不能为HashObject类型
            HashSet<string> lstKey = new HashSet<string>();
            foreach (var item in jsObj1)
            {
                if (!string.IsNullOrEmpty(item.Key))
                    lstKey.Add(item.Key);
            }
            //创建表格
            foreach (string col in lstKey)
            {
                dt.Columns.Add(col, typeof(string));//防止出现日期时间类型转换错误或者精度丢失问题
            }

            //第二步：参数类型转换为DataTable
            foreach (object item in jsArray)
            {
                // Elements that are not HashObjects are skipped instead of producing blank rows.
                HashObject jsObj = item as HashObject;
                if (jsObj == null)
                    continue;

                DataRow dr = dt.NewRow();
                foreach (KeyValuePair<string, object> kvp in jsObj)
                {
                    if (string.IsNullOrEmpty(kvp.Key))
                        continue;
                    dr[kvp.Key] = kvp.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        #region 获取XML

        /// <summary>
        /// 获取XML模板
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public List<XMLTable> GetXmlTabel(string xmlPath)
        {
            if (xmlOper == null)
            {
                xmlOper = new XMLOper(xmlPath);
            }

            List<XMLTable> tableList = new List<XMLTable>();
            // Each getData call returns one attribute across all matching nodes, so the lists are
            // parallel: index i of every Field list belongs to the same Field node.
            List<string> tableName = xmlOper.getData<string>("ProfileImport/Tables/Table", "Source", false);
            List<string> storeName = xmlOper.getData<string>("ProfileImport/Tables/Table", "StoreName", false);
            List<string> targetList = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Target", false);
            List<string> Caption = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Caption", false);
            List<int> MaxLength = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "MaxLength", true);
            List<int> NotEmpty = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "NotEmpty", true);
            List<string> DataType = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "DataType", true);
            List<int> Negative = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Negative", true);
            List<int> Unique = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Unique", true);
            List<string> SpecChar = xmlOper.getData<string>("ProfileImport/Validations/SpecCharValidation", "SpecChar", false);
            List<string> PrimaryKeys = xmlOper.getData<string>("ProfileImport/PrimaryKeys/PrimaryKey", "Target", true);
            XMLTable x = new XMLTable();
            // Only the first Table's Source and StoreName and the first SpecChar validation are
            // used.
            x.Name = tableName[0];
            x.StoreName = storeName[0];
            x.Filter = SpecChar[0];
            x.PrimaryKeys = PrimaryKeys;

            List<ColumnData> columnDataList = new List<ColumnData>();
            // Caption's count drives the loop; with three Field nodes, three ColumnData objects
            // are built, each taking index 0, 1 or 2 from every list, so each list needs at least
            // that many entries.
            for (int i = 0; i < Caption.Count; i++)
            {
                ColumnData columndata = new ColumnData();
                columndata.Caption = Caption[i];
                columndata.DataField = targetList[i];
                columndata.MaxLength = MaxLength[i];
                columndata.NotEmpty = NotEmpty[i];
                columndata.DataType = DataType[i];
                columndata.Negative = Negative[i];
                columndata.Unique = Unique[i];
                columnDataList.Add(columndata);
            }
            x.ColumnsData = columnDataList;
            tableList.Add(x);
            return tableList;
        }

        #endregion

        /// <summary>
        /// Maps the page's ImportType (1 to 36) to its template file name; any other value gives
        /// "".
        /// </summary>
        private string getXMLName(int ImportType)
        {
            string name = "";
            switch (ImportType)
            {
                case 1:
                    name = "部门模板.xml"; break;
                case 2:
                    name = "财务项目模板.xml"; break;
                case 3:
                    name = "采购入库单导入模板.xml"; break;
                case 4:
                    name = "仓库模板.xml"; break;
                case 5:
                    name = "地区模板.xml"; break;
                case 6:
                    name = "登录限制模板.xml"; break;
                case 7:
                    name = "会员卡模板.xml"; break;
                case 8:
                    name = "货位模板.xml"; break;
                case 9:
                    name = "价格跟踪模板.xml"; break;
                case 10:
                    name = "库存上下限模板.xml"; break;
                case 11:
                    name = "期初库存商品导入模板.xml"; break;
                case 12:
                    name = "期初库存序列号导入模板.xml"; break;
                case 13:
                    name = "期初收入支出导入模板.xml"; break;
                case 14:
                    name = "期初现金银行导入模板.xml"; break;
                case 15:
                    name = "期初应收应付导入模板.xml"; break;
                case 16:
                    name = "商品对应关系设置导入.xml"; break;
                case 17:
                    name = "商品对应关系设置导入1.xml"; break;
                case 18:
                    name = "商品基本信息导入.xml"; break;
                case 19:
                    name = "商品默认仓位导入模板.xml"; break;
                case 20:
                    name = "属性模板1.xml"; break;
                case 21:
                    name = "属性模板2.xml"; break;
                case 22:
                    name = "往来单位模板.xml"; break;
                case 23:
                    name = "往来单位商品编号模板.xml"; break;
                case 24:
                    name = "物价模板.xml"; break;
                case 25:
                    name = "销售出库单导入模板.xml"; break;
                case 26:
                    name = "职员模板.xml"; break;
                case 27:
                    name = "商品基本信息覆盖导入.xml"; break;
                case 28:
                    name = "往来单位覆盖导入模板.xml"; break;
                case 29:
                    name = "商品类型导入模板.xml"; break;
                case 30:
                    name = "商品交易单位模板.xml"; break;
                case 31:
                    name = "盘点单导入模板.xml"; break;
                case 32:
                    name = "采购退货单导入模板.xml"; break;
                case 33:
                    name = "销售退货单导入模板.xml"; break;
                case 34:
                    name = "销售订单导入模板.xml"; break;
                case 35:
                    name = "采购订单导入模板.xml"; break;
                case 36:
                    name = "商品基本信息智能导入.xml"; break;
            }
            return name;
        }

        /// <summary>
        /// Parallel mapping from ImportType to the downloadable .xls template; types 13 and 14
        /// return the same file, and unlisted numbers return "".
        /// </summary>
        [WebMethod]
        public string getExcelName(int ImportType)
        {
            string name = "";
            switch (ImportType)
            {
                case 1:
                    name = "部门模板.xls"; break;
                case 2:
                    name = "财务项目模板.xls"; break;
                case 3:
                    name = "采购入库单导入模板.xls"; break;
                case 4:
                    name = "仓库模板.xls"; break;
                case 5:
                    name = "地区模板.xls"; break;
                case 6:
                    name = "登录限制模板.xls"; break;
                case 7:
                    name = "会员卡模板.xls"; break;
                case 8:
                    name = "货位模板.xls"; break;
                case 9:
                    name = "价格跟踪模板.xls"; break;
                case 10:
                    name = "库存上下限模板.xls"; break;
                case 11:
                    name = "期初库存商品导入模板.xls"; break;
                case 12:
                    name = "期初库存序列号导入模板.xls"; break;
                case 13:
                    name = "期初项目导入模板.xls"; break;
                case 14:
                    name = "期初项目导入模板.xls"; break;
                case 15:
                    name = "期初应收应付导入模板.xls"; break;
                case 16:
                    name = "商品对应关系设置模板.xls"; break;
                case 17:
                    name = "商品对应关系设置模板1.xls"; break;
                case 18:
                    name = "商品基本信息导入模板.xls"; break;
                case 19:
                    name = "商品默认仓位导入模板.xls"; break;
                case 20:
                    name = "属性模板1.xls"; break;
                case 21:
                    name = "属性模板2.xls"; break;
                case 22:
                    name = "往来单位模板.xls"; break;
                case 23:
                    name = "往来单位商品编号模板.xls"; break;
                case 24:
                    name = "物价模板.xls"; break;
                case 25:
                    name = "销售出库单导入模板.xls"; break;
                case 26:
                    name = "职员模板.xls"; break;
                case 27:
                    name = "商品基本信息覆盖导入.xls"; break;
                case 28:
                    name = "往来单位覆盖导入模板.xls"; break;
                case 29:
                    name = "商品类型导入模板.xls"; break;
                case 30:
                    name = "商品交易单位模板.xls"; break;
                case 31:
                    name = "盘点单导入模板.xls"; break;
                case 32:
                    name = "采购退货单导入模板.xls"; break;
                case 33:
                    name = "销售退货单导入模板.xls"; break;
                case 34:
                    name = "销售订单导入模板.xls"; break;
                case 35:
                    name = "采购订单导入模板.xls"; break;
                case 36:
                    name = "商品基本信息智能导入模板.xls"; break;
            }
            return name;
        }


        /// <summary>
        /// 关掉浏览器窗口，删除文件
        /// </summary>
        /// <param name="path"></param>
        [WebMethod]
        public void DeleteFiles(string path)
        {
            // GetFullPath resolves ".." segments, so "..\\x.xls" lands outside the folder, fails
            // the prefix check, and the method returns without deleting anything.
            string baseDir = Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory + "ImportOCX\\ResultExcel\\");
            path = Path.GetFullPath(baseDir + path);
            if (!path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // File.Delete does not throw when the file is already gone, so a repeated call is
            // harmless.
            File.Delete(path);
        }
    }
}
