/*
 * Builds the Excel import page for one import type and handles the upload for it. Initialize maps
 * the type to an embedded XML template, parses it into an XMLTable, keeps the result in session
 * and in a static list, and hands the view the template plus a random cache id. LoadExcel must run
 * after Initialize in the same session: it checks the upload, picks a new-or-overwrite mode from
 * the file name, converts the sheet with that template, and caches the DataTable under the
 * client's id. GetShowData reads the table back by that id, and XMLOper reads attribute values
 * from the template XML by XPath.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Data;
using System.Runtime.CompilerServices;
using Galbenia.Web.Script;
using D9.ImportOCX.Model;
using D9.Model;


namespace D9.ImportOCX
{
    [Galbenia.Web.Script.NeedLogin]
    public class ImportShowPage : Galbenia.Web.Script.Page<ImportDataPageParams>
    {
        /// <summary>
        /// Static, so every page instance in the process shares it; LoadExcel uses it only when the
        /// session holds no template.
        /// </summary>
        public static List<XMLTable> xmltable = new List<XMLTable>();
        /// <summary>
        /// Created on the first GetXmlTabel call and reused by later calls on the same instance.
        /// </summary>
        XMLOper xmlOper;
        /// <summary>
        /// Session key under which Initialize stores the parsed template list for LoadExcel.
        /// </summary>
        private const string XmlTableSessionKey = "ImportShowPage.xmltable";

        public override void Initialize()
        {
            base.Initialize();
            // Unknown types give "", which skips parsing and leaves config as an empty XMLTable.
            string xmlFileName = getXMLName(pageParams.ImportType);//得到XML文件名

            var config = new XMLTable();
            if (xmlFileName != "")
            {
                // The resource name is the namespace folder prefix plus the file name, which is
                // the form XMLOper passes to GetManifestResourceStream.
                var tables = GetXmlTabel("D9.ImportOCX.XMLFiles." + xmlFileName);
                xmltable = tables;
                System.Web.HttpContext.Current.Session[XmlTableSessionKey] = tables;
                // GetXmlTabel returns exactly one table, so index 0 is the whole template.
                config = tables[0];
            }

            Context["ImportType"] = pageParams.ImportType;
            Context["config"] = config;

            // Seeding from a fresh Guid hash varies the sequence per page load; Next's upper bound
            // is exclusive, so ids fall in 0..99998 and key the import cache for LoadExcel and
            // GetShowData.
            var r = new Random(Guid.NewGuid().GetHashCode());
            Context["ImportCacheId"] = r.Next(0, 99999);

        }


        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetShowData(string ImportCacheId)//获取数据
        {
            // Reads what LoadExcel cached under the same id.
            DataTable tb = ExcelService.ImportDataCache.GetData(ImportCacheId);
            // A cached table with zero rows is replaced by a new empty DataTable.
            if (tb.Rows.Count == 0)
            {
                return new DataTable();
            }
            // The switch has only a default branch, so every import type gets the cached table
            // unchanged.
            switch (pageParams.ImportType)
            {
                default:
                    return tb;
            }
        }

        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo LoadExcel(ExcelFileInfo fileInfo)//保存数据
        {
            // Returned with no fields set; failures reach the client as exceptions instead.
            ResultInfo info = new ResultInfo(); 

            //处理Excel
            if (Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xlsx" && Path.GetExtension(fileInfo.ExcelFile.FileName).ToLower() != ".xls")
            {
                // The extension is lower-cased before comparing, so "a.XLSX" passes and only
                // .xls/.xlsx continue.
                throw new NotSupportedException("请选择Excel文件！");
            }
            // Runs after the extension check, so an empty file with another extension gets the
            // file-type message.
            if (fileInfo.ExcelFile.ContentLength == 0)
            {
                throw new NotSupportedException("上传的文件不存在或没有内容！");
            }



            int ImportModel = 1;//导入模式 默认1:新增  2:覆盖
            // Mode becomes 2 only when the marker text is found at an index above zero in the file
            // name; IndexOf gives -1 when it is absent, keeping mode 1.
            if (fileInfo.ExcelFile.FileName.IndexOf("覆盖") > 0)
            {
                ImportModel = 2;
            }


            // A web method call gets no page params, so the template is the one this session opened.
            var tables = System.Web.HttpContext.Current.Session[XmlTableSessionKey] as List<XMLTable> ?? xmltable;
            // Converts the upload with the session's single template and the chosen mode.
            var tb = new ExcelService.ExcelImportService(tables[0]).ExcelToDataTable(fileInfo.ExcelFile, ImportModel, null, false);
            // Stored under the client-supplied id, which GetShowData uses to read it back.
            ExcelService.ImportDataCache.Add(fileInfo.ImportCacheId, tb);

            return info;
        }



        /// <summary>
        /// Maps types 1 through 31 to template file names; any other value returns "".
        /// </summary>
        private string getXMLName(int ImportType)
        {
            string xmlFileName = "";
            switch (ImportType)
            {
                case 1:
                    xmlFileName = "部门模板.xml";
                    break;        
                case 2:
                    xmlFileName = "财务项目模板.xml";
                    break;        
                case 3:
                    xmlFileName = "采购入库单导入模板.xml";
                    break;        
                case 4:
                    xmlFileName = "仓库模板.xml";
                    break;        
                case 5:
                    xmlFileName = "地区模板.xml";
                    break;        
                case 6:
                    xmlFileName = "登录限制模板.xml";
                    break;        
                case 7:
                    xmlFileName = "会员卡模板.xml";
                    break;        
                case 8:
                    xmlFileName = "货位模板.xml";
                    break;        
                case 9:
                    xmlFileName = "价格跟踪模板.xml";
                    break;        
                case 10:
                    xmlFileName = "库存上下限模板.xml";
                    break;        
                case 11:
                    xmlFileName = "期初库存商品导入模板.xml";
                    break;    
                case 12:
                    xmlFileName = "期初库存序列号导入模板.xml";
                    break;    
                case 13:
                    xmlFileName = "期初收入支出导入模板.xml";
                    break;    
                case 14:
                    xmlFileName = "期初现金银行导入模板.xml";
                    break;    
                case 15:
                    xmlFileName = "期初应收应付导入模板.xml";
                    break;    
                case 16:
                    xmlFileName = "商品对应关系设置导入.xml";
                    break;    
                case 17:
                    xmlFileName ="商品对应关系设置导入1.xml";
                    break;    
                case 18:
                    xmlFileName = "商品基本信息导入.xml";
                    break;    
                case 19:
                    xmlFileName = "商品默认仓位导入模板.xml";
                    break;    
                case 20:
                    xmlFileName = "属性模板1.xml";
                    break;    
                case 21:
                    xmlFileName = "属性模板2.xml";
                    break;    
                case 22:
                    xmlFileName = "往来单位模板.xml";
                    break;    
                case 23:
                    xmlFileName = "往来单位商品编号模板.xml";
                    break;    
                case 24:
                    xmlFileName = "物价模板.xml";
                    break;    
                case 25:
                    xmlFileName = "销售出库单导入模板.xml";
                    break;    
                case 26:
                    xmlFileName = "职员模板.xml";
                    break;    
                case 27:
                    xmlFileName = "商品基本信息覆盖导入.xml";
                    break;    
                case 28:
                    xmlFileName = "往来单位覆盖导入模板.xml";
                    break;    
                case 29:
                    xmlFileName = "商品类型导入模板.xml";
                    break;    
                case 30:
                    xmlFileName = "商品交易单位模板.xml";
                    break;    
                case 31:
                    xmlFileName = "盘点单导入模板.xml";
                    break;    
                default:
                    break;
            }
            return xmlFileName;
        }
        
        /// <summary>
        /// Reads parallel attribute lists across all Field elements and pairs them by index into
        /// one ColumnData per Caption; Field elements under every Table node land in this single
        /// table.
        /// </summary>
        public List<XMLTable> GetXmlTabel(string xmlPath)
        {

            if (xmlOper == null)
            {
                xmlOper = new XMLOper(xmlPath);
            }

            List<XMLTable> list = new List<XMLTable>();
            //Table
            var TabNames = xmlOper.getData<string>("ProfileImport/Tables/Table", "Source", false);//表显示名
            var StoreNames = xmlOper.getData<string>("ProfileImport/Tables/Table", "StoreName", false);//表存储名

            //Field
            var TargetNames = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Target", false);//字段名
            var Caption = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "Caption", false);//列名说明
            // Read with defaults, so each Field adds an entry: 0 for a missing int attribute, null
            // for a missing string.
            var MaxLength=xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "MaxLength",true);//最大长度
            var NotEmpty = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "NotEmpty", true);//值为空
            var DataType = xmlOper.getData<string>("ProfileImport/Tables/Table/Field", "DataType", true);//数据类型
            var Negative = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Negative", true);//正值：0 可为小于0的数（钱数） ：2 一定为正数（数量）
            var Unique = xmlOper.getData<int>("ProfileImport/Tables/Table/Field", "Unique", true);//是否检验唯一

            var Filter = xmlOper.getData<string>("ProfileImport/Validations/SpecCharValidation", "SpecChar", false);//过滤特殊字符

            // A PrimaryKey without Target contributes a null entry.
            var PrimaryKeys = xmlOper.getData<string>("ProfileImport/PrimaryKeys/PrimaryKey", "Target", true);//主键集合

            var table = new XMLTable();
            table.Name = TabNames[0];
            table.StoreName = StoreNames[0];
            table.Filter = Filter[0];
            table.PrimaryKeys = PrimaryKeys;
            var columnsData = new List<ColumnData>();
            // Loops over Caption.Count; the other lists hold one entry per Field, so Caption must
            // not be longer than them.
            for (int i = 0; i < Caption.Count; i++)
            {
                ColumnData column = new ColumnData();
                column.Caption = Caption[i];
                column.DataField = TargetNames[i];
                column.MaxLength = MaxLength[i];
                column.NotEmpty = NotEmpty[i];
                column.DataType = DataType[i];
                column.Negative = Negative[i];
                column.Unique = Unique[i];
                columnsData.Add(column);
            }
            table.ColumnsData = columnsData;
            list.Add(table);
            return list;
        }
    }


    /// <summary>
    /// XMLOper    -- xml操作
    /// </summary>
    public class XMLOper
    {

        /// <summary>
        /// Filled once by the constructor; every getData call queries this same document.
        /// </summary>
        public System.Xml.XmlDocument xmlDoc = new XmlDocument();//xml对象

        public XMLOper(string fileName)
        {

            // The name must match the embedded resource name exactly, including the namespace
            // folder prefix.
            Stream xmlFile =System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);//fileName如："D9.ImportOCX.XMLFiles.部门模板.xml"
            xmlDoc.Load(xmlFile);
        }
        /// <summary>
        /// 根据节点元素和属性获取值的列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xPath"></param>
        /// <param name="attributeName"></param>
        /// <param name="isDefultAttValue">是否需要默认值</param>
        /// <returns></returns>
        public List<T> getData<T>(string xPath, string attributeName, bool isDefultAttValue)
        {
            // Each value is converted with Convert.ChangeType, e.g. MaxLength="50" read as int
            // gives 50, while a non-numeric value throws FormatException; without defaults a
            // missing attribute is skipped, so the list can be shorter than the element count.
            List<XmlElement> lst = getElement(xPath);//创建元素
            List<T> values = new List<T>();
            if (lst != null && lst.Count > 0)
            {
                foreach (XmlElement xEle in lst)
                {
                    if (xEle.HasAttribute(attributeName))
                    {
                        values.Add((T)Convert.ChangeType(xEle.GetAttribute(attributeName), typeof(T)));
                    }
                    else
                    {
                        if (isDefultAttValue)
                        {
                            values.Add(default(T));
                        }
                    }
                }
            }
            return values;
        }
        /// <summary>
        /// 得到节点元素列表
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        public List<XmlElement> getElement(string xPath)
        {
            List<XmlElement> lst = new List<XmlElement>();
            // Each node is cast to XmlElement, which holds for these element paths; an XPath
            // selecting attributes or text would fail the cast.
            XmlNodeList nodes = xmlDoc.SelectNodes(xPath); 
            foreach (XmlNode node in nodes)
            {
                XmlElement xEle = (XmlElement)node;
                lst.Add(xEle);
            }
            return lst;
        }
    }


   
}
