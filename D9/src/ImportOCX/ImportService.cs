/*
 * Serves HTTP requests from the spreadsheet import tool. A request is handled only when its VALID
 * field matches a fixed string. The connection is then built from the JSON config field, and the
 * handler dispatches on useraction: inidata returns the sysdata table as JSON, and execsql runs an
 * import. For an import, ExecProc picks an IImportExec by procedure name, passes it the
 * deserialized sheet rows and extra parameters, and writes the collected ImportResult list back as
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Galbenia.Web.Script;
using D9.ImportOCX.Base;
using D9.ImportOCX.Bill;
using D9.BLL;
using D9.Common;
using Galbenia.Web.Ajax;

namespace D9.ImportOCX
{
    /// <summary>
    /// rowid is the 1-based sheet row, or 0 for an error covering the whole request. returnid is
    /// the procedure's return value, or -1 when an exception was caught.
    /// </summary>
    public class ImportResult
    {
        public ImportResult()
        { 
        }
        
        public ImportResult(int _rowid, int _returnid, string _msg)
        {
            this.rowid = _rowid;
            this.returnid = _returnid;
            this.errmsg = _msg;
        }

        public int rowid { get; set; }

        public int returnid { get; set; }

        public string errmsg { get; set; }
    }

    public class ImportData : IHttpHandler
    {
        private const string SERVICE_VALID_STR = "ComDataImportValidString";

        /// <summary>
        /// Both fields hold per-request state: Context is set at the start of ProcessRequest,
        /// connectData is set by GetConfig, and the helpers below read them.
        /// </summary>
        private HttpContext Context;
        private ConnectData connectData;

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";

            Context = context;

            // A request without the matching VALID value gets an empty response, as does any
            // useraction other than the two handled below.
            if (_IsValidStr() == true)//请求是否通过
            {
                // GetConfig must run first, because both actions open their database helper from
                // connectData.
                GetConfig();
                //获取当前cs请求类型
                var action = UserAction;
                switch (action)
                {
                    case "inidata":
                        IniData();
                        break;
                    case "execsql":
                        ExecProc();
                        break;
                }
            }
        }
        //加载basiinfo的excel
        private void IniData()
        {
            var result = JavaScriptSerializer.CreateInstance().Serialize(GetData());
            Context.Response.Write(result);
        }

        private IHashObjectList GetData()
        {
            IHashObjectList rows;
            using (var dbHelper = ImportUtils.CreateDbHelper(connectData))
            {
                // Returns every row of sysdata; the helper is disposed before the rows are
                // serialized.
                rows = dbHelper.Select("select * from sysdata");
            }
            return rows;
        }
        /// <summary>
        /// 读取系统配置信息
        /// </summary>
        /// <returns></returns>
        private ConfigInfo ReadConfigInfo()
        {
            IHashObject params_hoLst = new HashObject();        //后台需要查询的参数
            ConfigInfo config;                                  //当前类型

            using (var dbHelper = ImportUtils.CreateDbHelper(connectData)) //数据库设置
            {
                var sbSql = new StringBuilder(200);
                sbSql.Append("SELECT CfgName AS k, CfgValue AS v ");
                sbSql.Append("FROM SS_SysCfg ");    //收银配置表
                try
                {
                    var result = dbHelper.Select(sbSql.ToString());

                    // Each CfgName becomes a boolean: "0" gives false, and any other value, even
                    // an empty or missing one, gives true. For a name listed twice, only the first
                    // row counts.
                    foreach (var item in result)
                    {
                        var k = item.GetValue<string>("k", string.Empty);
                        if (!params_hoLst.ContainsKey(k))
                        {
                            var v = item.GetValue<string>("v", string.Empty) ?? string.Empty;
                            params_hoLst.Add(k, (v.Equals("0") ? false : true));
                        }
                    }
                }
                catch
                {
                    // If the query fails, no ConfigInfo is built and the bill importer receives
                    // null.
                    return null;
                }
            }
            if (params_hoLst == null)
            {
                return null;
            }

            //使用反射，设置属性
            var type = typeof(ConfigInfo);
            config = new ConfigInfo();

            // Each public ConfigInfo property whose name equals a CfgName gets that boolean. A
            // match on a get-only or non-bool property makes SetValue throw, and ExecProc then
            // reports the exception as the single error result.
            foreach (var pro in type.GetProperties())
            {
                try
                {
                    if ((pro != null) && params_hoLst.ContainsKey(pro.Name))    //ConfigInfo有此属性
                    {
                        pro.SetValue(config, params_hoLst[pro.Name], null);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;       //转换时报错
                }
            }
            var config_c = JavaScriptSerializer.CreateInstance().DeserializeObject(Context.Request["config"]) as HashObject;
            // UserID is taken from the request's config userid after the table values are applied.
            config.UserID = config_c["userid"].ToString();  
            return config;
        }

        private bool _IsValidStr()
        {
            if (SERVICE_VALID_STR.Equals(Context.Request["VALID"]))
            {
                return true;
            }
            return false;
        }

        private string UserAction
        {
            get
            {
                return Context.Request["useraction"];
            }
        }
        /// <summary>
        /// 存储过程名字
        /// </summary>
        private string ExecProcName
        {
            get
            {
                return Context.Request["procname"];
            }
        }
        /// <summary>
        /// excel传输数据
        /// </summary>
        private HashObjectList ExcelData
        {
            get
            {
                // The sheet is deserialized again from the datatable field on every read of this
                // property.
                return JavaScriptSerializer.CreateInstance().Deserialize<HashObjectList>(Context.Request["datatable"]);
            }
        }
        /// <summary>
        /// 额外参数
        /// </summary>
        private HashObject OperData
        {
            get
            {
                HashObject OperData = null;
                // Without sqlparams, OperData is null, and ImportBaseInfo then adds no extra
                // parameters.
                if (!string.IsNullOrEmpty(Context.Request["sqlparams"]))
                {
                    OperData = JavaScriptSerializer.CreateInstance().Deserialize<HashObject>(Context.Request["sqlparams"]);
                }
                return OperData;
            }
        }

        /// <summary>
        /// 单据导入（所有单据类型的数据在同一个excel文件中）
        /// </summary>
        /// <returns></returns>
        private List<string> getBill()
        {
            // These names are compared against the procname field, just like the procedure names
            // below.
            return new List<string> { "BuyBill", "SaleBill" };
        }
        /// <summary>
        /// 基础资料
        /// </summary>
        /// <returns></returns>
        private List<string> getBaseInfo()
        {
            return new List<string> { "UP_BD_ImportPtype", "UP_BD_ImportDept", "UP_BD_ImportArea","UP_BD_ImportBtype",
                                            "UP_BD_ImportBtypePtype","UP_BD_ImportAtype","UP_BD_ImportEtype","UP_BD_ImportKtype","UP_BD_ImportPTtype","UP_BD_ImportGoodsBtype",
                                            "UP_VS_ImportVipCard","UP_BD_ImportOpeningARAP","UP_BD_ImportOpeningFinance","UP_BD_ImportPtypeDftWhs",
                                            "UP_BD_ImportPpt1","UP_BD_ImportPpt2","UP_BD_ImportPrice","UP_BD_ImportPriceTrail","UP_BD_ImportMacAddr",
                                            "UP_BD_ImportStockLimit","UP_BD_ImportGoodsRelation","UP_BD_ImportGoodsRelation_NoPpt"
                                         };
        }
        /// <summary>
        /// 执行
        /// </summary>
        private void ExecProc()
        {
            List<ImportResult> resultData = new List<ImportResult>();

            ConfigInfo configInfo = null;

            IImportExec ie=null;
            try
            {
                // Checks run in order: the base-info list, then the two opening procedures, then
                // the bills, and only the bill path reads system configuration. A name found in
                // none of them leaves ie null, so the call below throws and is reported as the
                // single error result.
                if (getBaseInfo().Contains(ExecProcName))
                {
                    ie = new ImportBaseInfo();
                }
                else if(ExecProcName == "UP_BD_ImportOpeningGoodsStock")
                {
                    ie = new ImportOpeningStock();
                }
                else if(ExecProcName=="UP_BD_ImportOpeningGoodsSerial")
                {
                    ie = new ImportOpeningSerial();
                }
                else if (getBill().Contains(ExecProcName)) 
                {
                    configInfo = ReadConfigInfo();      //读取系统配置

                    ie = new ImportBill();
                }
                ie.ImportData(ExecProcName, connectData, OperData, ExcelData, ref resultData,configInfo);
            }
            catch (Exception ex)
            {
                // Results from rows processed before the exception are dropped, so the client sees
                // only one entry, with rowid 0.
                resultData.Clear();
                resultData.Add(new ImportResult { rowid = 0, returnid = -1, errmsg = ex.Message });
            }
            
            var result = JavaScriptSerializer.CreateInstance().Serialize(resultData);
            Context.Response.Write(result);
        }
        /// <summary>
        /// 获取config
        /// </summary>
        private void GetConfig()
        {
            var config = JavaScriptSerializer.CreateInstance().DeserializeObject(Context.Request["config"]) as HashObject;
            // If config is absent or not an object, connectData stays null.
            if (config != null)
            {
                connectData = new ConnectData();
                connectData.ConnectionString = config["connectionstring"].ToString();      //数据库连接字符串
                connectData.UserID = Convert.ToInt32(config["userid"]);                    //用户ID
                connectData.DefaultDatabase = config["defaultdatabase"].ToString();
            }
        }

        /// <summary>
        /// The handler keeps request state in fields, so each request needs its own instance.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
