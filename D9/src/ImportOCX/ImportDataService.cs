/*
 * Runs one spreadsheet import through a stored procedure named by the caller. The constructor
 * turns the DataTable into a hash object list, reads a JSON config string from ImportUtils and,
 * through GetConfig, builds the ConnectData that every database call here uses, so GetConfig must
 * run after sqlconfig is set. ExecProc chooses an IImportExec implementation from the procedure
 * name, adds an @UserID parameter for some base-data procedures, reads SS_SysCfg flags only for
 * bills, and hands everything to ImportData, which fills the result list. Any exception collapses
 * the results to a single error row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using System.Web;
using System.Reflection;
using System.Text;
using D9.ImportOCX.Bill;
using D9.Common;
using D9.ImportOCX.Base;

namespace D9.ImportOCX
{
    public class ImportDataService
    {
        /// <summary>
        /// ProcName both selects the importer in ExecProc and is passed through as the procedure
        /// the importer runs.
        /// </summary>
        public ImportDataService(DataTable dt, string ProcName)
        {
            ExecProcName = ProcName;
            ExcelData = StringHelper.ConvertIHashObjectList(dt);
            sqlconfig = utils.GetConfig();
            GetConfig();
        }
        /// <summary>
        /// Set only by GetConfig, and it stays null when the config string does not deserialize to
        /// a HashObject.
        /// </summary>
        ConnectData connectData;
        /// <summary>
        /// JSON text with connectionstring, userid and defaultdatabase keys, read by GetConfig and
        /// again by ReadConfigInfo for the user ID.
        /// </summary>
        string sqlconfig;
        ImportUtils utils = new ImportUtils();

        /// <summary>
        /// 取出配置表userid
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetData()
        {
            IHashObjectList data;
            using (DbHelper helper = ImportUtils.CreateDbHelper(connectData))
            {
                // Returns every row of sysdata, and the connection is released when the using
                // block ends.
                data = helper.Select("select * from sysdata");
            }
            return data;
        }
        /// <summary>
        /// 读取相关配置信息
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception">ReadConfigInfo</exception>
        private ConfigInfo ReadConfigInfo()
        {
            IHashObject args = new HashObject();
            using (DbHelper helper = ImportUtils.CreateDbHelper(connectData))
            {
                StringBuilder sbQuery = new StringBuilder(200);
                sbQuery.Append("SELECT CfgName AS k, CfgValue AS v ");
                sbQuery.Append("FROM SS_SysCfg ");
                try
                {
                    // Each SS_SysCfg row becomes one flag keyed by CfgName; if the query throws,
                    // the whole method returns null instead of partial flags.
                    foreach (IHashObject row in helper.Select(sbQuery.ToString()))
                    {
                        string key = row.GetValue("k", string.Empty);
                        // When CfgName appears in more than one row, the first row read wins and
                        // later ones are ignored.
                        if (!args.ContainsKey(key))
                        {
                            string val = row.GetValue("v", string.Empty) ?? string.Empty;
                            // Only the exact text "0" gives false, while "1", "2" or a null value
                            // all give true. Example: CfgValue "0" stores false and "5" stores
                            // true.
                            args.Add(key, (val == "0" ? 0 : 1) != 0);
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            if (args == null)
            {
                return null;
            }
            Type type = typeof(ConfigInfo);
            ConfigInfo info = new ConfigInfo();
            // Copies flags onto ConfigInfo by reflection, setting a public property only when a
            // config key has exactly its name; properties with no matching key keep their
            // defaults. The stored values are bools, so a matched property must accept a bool.
            foreach (PropertyInfo pi in type.GetProperties())
            {
                try
                {
                    if ((pi != null) && args.ContainsKey(pi.Name))
                    {
                        pi.SetValue(info, args[pi.Name], null);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // UserID comes from the userid key of the JSON config, not from SS_SysCfg.
            HashObject cso = Galbenia.Web.Ajax.JavaScriptSerializer.CreateInstance().DeserializeObject(sqlconfig) as HashObject;
            info.UserID = cso["userid"].ToString();
            return info;
        }

        /// <summary>
        /// 取出ExcelData，execprocname
        /// </summary>
        private string ExecProcName { get; set; }
        /// <summary>
        /// Filled once by the constructor and passed unchanged to the importer.
        /// </summary>
        private HashObjectList ExcelData { get; set; }
        /// <summary>
        /// 单据收集
        /// </summary>
        /// <returns></returns>
        private List<string> getBill()
        {
            // Names are matched exactly against ExecProcName, and these two route to ImportBill
            // together with the SS_SysCfg flags.
            return new List<string>(new string[] { "BuyBill", "SaleBill" });
        }
        /// <summary>
        /// 基础数据收集
        /// </summary>
        /// <returns></returns>
        private List<string> getBaseInfo()
        {
            // Procedures handled by ImportBaseInfo; List.Contains matches them exactly and
            // case-sensitively.
            List<string> list = new List<string>(new string[] {
                "UP_BD_ImportPtype",
                "UP_BD_CoverImportPtype",
                "UP_BD_ImportDept",
                "UP_BD_ImportArea",
                "UP_BD_CoverImportBtype",
                "UP_BD_ImportBtype",
                "UP_BD_ImportBtypePtype",
                "UP_BD_ImportAtype",
                "UP_BD_ImportEtype",
                "UP_BD_ImportKtype",
                "UP_BD_ImportPTtype",
                "UP_BD_ImportGoodsBtype",
                "UP_VS_ImportVipCard",
                "UP_BD_ImportOpeningARAP",
                "UP_BD_ImportOpeningFinance",
                "UP_BD_ImportPtypeDftWhs",
                "UP_BD_ImportPpt1",
                "UP_BD_ImportPpt2",
                "UP_BD_ImportPrice",
                "UP_BD_ImportPriceTrail",
                "UP_BD_ImportMacAddr",
                "UP_BD_ImportStockLimit",
                "UP_BD_ImportGoodsRelation",
                "UP_BD_ImportGoodsRelation_NoPpt",
                "UP_BD_ImportGoodsType",
                "UP_BD_ImportGridColumn",
                "UP_BD_ImportGridFormula",
                "UP_BD_ImportQueryPlan",
                "UP_BD_ImportBillDefinedSet"
            });
            return list;
        }
        /// <summary>
        /// 基础数据（需要传入userid的）
        /// </summary>
        /// <returns></returns>
        private List<string> getOperDataInfo()
        {
            // All ten names also appear in getBaseInfo, so they use ImportBaseInfo and
            // additionally receive @UserID.
            List<string> list = new List<string>(new string[]{
                "UP_BD_ImportBtype",
                "UP_BD_CoverImportBtype",
                "UP_BD_ImportAtype",
                "UP_BD_ImportKtype",
                "UP_BD_ImportPTtype",
                "UP_BD_ImportPrice",
                "UP_BD_ImportMacAddr",
                "UP_BD_ImportStockLimit",
                "UP_BD_ImportGoodsRelation",
                "UP_BD_ImportGoodsRelation_NoPpt"
            });
            return list;
        }
        /// <summary>
        /// 存储过程执行
        /// </summary>
        public List<ImportResult> ExecProc()
        {

            List<ImportResult> resultList = new List<ImportResult>();

            // Stays null for every importer except bills, so other importers receive a null
            // config.
            ConfigInfo scfg = null;

            HashObject pso = new HashObject();
            IImportExec iie = null;
            try
            {
                // A name that matches none of these branches leaves iie null, so the ImportData
                // call below throws and the catch produces the error row.
                if (getBaseInfo().Contains(ExecProcName))
                {
                    iie = new ImportBaseInfo();
                }
                else if (ExecProcName == "UP_BD_ImportOpeningGoodsStock")
                {
                    iie = new ImportOpeningStock();
                }
                else if (ExecProcName == "UP_BD_ImportOpeningGoodsSerial")
                {
                    iie = new ImportOpeningSerial();
                }
                else if (getBill().Contains(ExecProcName))
                {
                    // ReadConfigInfo returns null when the SS_SysCfg query fails, and that null is
                    // passed on as it is.
                    scfg = ReadConfigInfo();
                    iie = new ImportBill();
                }
                // This check is separate from the chain above because these names are also
                // base-data procedures. Example: UP_BD_ImportPrice picks ImportBaseInfo above and
                // then gets @UserID here.
                if (getOperDataInfo().Contains(ExecProcName))
                {
                    //添加userid到更新后的sql语句中
                    pso.Add("@UserID", D9.BLL.SessionManager.UserID);
                }
                // resultList is passed by ref so the importer can fill or replace it.
                iie.ImportData(ExecProcName, connectData, pso, ExcelData, ref resultList, scfg);
            }
            catch (Exception ex)
            {
                // Any rows already produced are dropped, so the caller sees exactly one row with
                // rowid 0, returnid -1 and the exception message.
                resultList.Clear();
                resultList.Add(new ImportResult() { rowid = 0, returnid = -1, errmsg = ex.Message });
            }
            return resultList;
        }

        #region 配置信息

        /// <summary>
        /// 取出配置信息
        /// </summary>
        private void GetConfig()
        {
            // The userid value must convert to Int32, for example 42 or "42"; a result that is not
            // a HashObject leaves connectData unset.
            HashObject configso = Galbenia.Web.Ajax.JavaScriptSerializer.CreateInstance().DeserializeObject(sqlconfig) as HashObject;
            if (configso != null)
            {
                connectData = new ConnectData();
                connectData.ConnectionString = configso["connectionstring"].ToString();
                connectData.UserID = Convert.ToInt32(configso["userid"]);
                connectData.DefaultDatabase = configso["defaultdatabase"].ToString();
            }
        }
        #endregion
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
