/*
 * Implements the print handler hooks. After each print, Printing hands the PrintInfo to
 * InsertPrintRecord, which reads the bill type's print settings through GetBillPrintSetInfo, works
 * out a print count, and then checks and saves a print log through BillPrintSetBLL for one bill or
 * for a comma-separated list of bills. PrintConfig stores the cloud-print switch under the
 * Sysdefine key IsEnabledCloundPrint, LoadPrintConfig reads it back, and GraspCloundConfig builds
 * the cloud print settings from the session's master configuration.
 */
using System;
using Galbenia.Web.Common;
using D9.BLL;
using D9.Model;
using Galbenia.Web.Script;
using D9.Interface.Model;
using StructureMap;
using System.Data;
using Galbenia.Task;
using D9.Interface.BLL;
using Galbenia.ResultInfo;
using D9.BLL.SysSet;
using WeiXinGraspSdk;
using D9.Model.SysSet;
using Galbenia.Web.GraspCloundPrint;

namespace D9.Common
{
    public class PrinterWebHandlerProvider : IPrinterWebHandler
    {
        public PrinterWebHandlerProvider()
        {
        }


        /// <summary>
        /// 从指定报表的打印引擎中获取指定报表的打印设置的信息集合
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        public PrintInfo GetPrintInfo(string reportName)
        {
            //实体对象
            return new PrintInfo();
        }

        /// <summary>
        /// 每次打印完毕后，都会执行该方法，将打印信息添加到打印记录中
        /// </summary>
        /// <param name="info">记录的打印信息（打印类、打印人编号、打印名称，格式为：打印人姓名+打印信息名称）</param>
        public void Printing(PrintInfo info)
        {
            InsertPrintRecord(info);
        }

        /// <summary>
        /// 插入打印记录
        /// </summary>
        /// <param name="pars">打印参数</param>
        public void InsertPrintRecord(PrintInfo pars)
        {
            // Any exception raised while recording is caught and discarded, so a failed log write
            // never reaches the printing caller.
            try
            {
                // Null client parameters are replaced with an empty HashObject, so the lookups
                // below run on an empty set instead of on null.
                IHashObject temp = pars.ClientParams ?? new HashObject();

                // When printtype is 1, billnumberid holds a comma-separated list of bill numbers,
                // and each one is logged with the same count; any other printtype reads
                // billnumberid as a single integer.
                if (temp.GetValue<int>("printtype", 0) == 1)
                {
                    string renameid = temp.GetValue<string>("billnumberid", "");
                    PrintLogModel model = new PrintLogModel();
                    IHashObject printSet = GetBillPrintSetInfo(temp.GetValue<int>("billtype", 0));
                    // A null settings row leaves this value null, and the test below then treats
                    // it like any non-zero setting.
                    int? ExportRecordPrintCount = printSet == null ? (int?)null : int.Parse(printSet["ExportRecordPrintCount"].ToString());
                    int PrintCount = 0;
                    // Only a setting of exactly 0 leaves exports out of the count. With PrintTimes
                    // 1 and ExportTimes 2 the count is 1, while a setting of 1 or a null setting
                    // gives 3.
                    if (ExportRecordPrintCount == 0)
                    {
                        PrintCount = pars.PrintTimes;
                    }
                    else
                    {
                        PrintCount = pars.PrintTimes + pars.ExportTimes;
                    }
                    if (PrintCount <= 0)
                    {
                        return;//系统参数中的打印次数为0时不记录打印次数
                    }

                    IResultData Result = ObjectFactory.GetInstance<IResultData>();

                    if (!string.IsNullOrEmpty(renameid))
                    {
                        model.BillTypeID = temp.GetValue<int>("billtype", 0);//单据类型
                        BillPrintSetBLL printSetBLL = ObjectFactory.GetInstance<BillPrintSetBLL>();
                        model.PrintIP = HttpService.GetIP();//IP
                        model.PrintCount = PrintCount;//打印次数
                        model.PrintEID = SessionManager.GetLoginUser().UserId;//操作员编号
                        model.PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");//打印时间
                        // The trailing comma is removed before splitting, so "12,15," yields bills
                        // 12 and 15.
                        string[] billnumberid = renameid.TrimEnd(',').Split(',');
                        foreach (var item in billnumberid)
                        {
                            // The same model is reused for every bill, so only BillNo changes
                            // between iterations, and every bill gets the same IP, count, operator
                            // and time.
                            model.BillNo = Convert.ToInt32(item);//打印单据编号
                            printSetBLL.CheckPrintCount(model);
                            printSetBLL.doSavePrintLog(model);
                        }
                    }
                }
                else
                {
                    // In the single-bill branch, billnumberid is read directly as an integer with
                    // a default of 0.
                    int renameid = temp.GetValue<int>("billnumberid", 0);//单据编号
                    PrintLogModel model = new PrintLogModel();
                    IHashObject printSet = GetBillPrintSetInfo(temp.GetValue<int>("billtype", 0));
                    int? ExportRecordPrintCount = printSet == null ? (int?)null : int.Parse(printSet["ExportRecordPrintCount"].ToString());

                    int PrintCount = 0;

                    if (ExportRecordPrintCount == 0)
                    {
                        PrintCount = pars.PrintTimes;
                    }
                    else
                    {
                        PrintCount = pars.PrintTimes + pars.ExportTimes;
                    }

                    if (PrintCount <= 0)
                    {
                        return;//系统参数中的打印次数为0时不记录打印次数
                    }

                    IResultData Result = ObjectFactory.GetInstance<IResultData>();

                    model.BillTypeID = temp.GetValue<int>("billtype", 0);//单据类型
                    model.BillNo = renameid;//打印单据编号

                    BillPrintSetBLL printSetBLL = ObjectFactory.GetInstance<BillPrintSetBLL>();
                    model.PrintIP = HttpService.GetIP();//IP
                    model.PrintCount = PrintCount;//打印次数
                    model.PrintEID = SessionManager.GetLoginUser().UserId;//操作员编号
                    model.PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");//打印时间

                    printSetBLL.CheckPrintCount(model);
                    printSetBLL.doSavePrintLog(model);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 获取单据打印相关设置
        /// </summary>
        /// <param name="BillTypeID">单据类型编号</param>
        /// <returns>返回</returns>
        private IHashObject GetBillPrintSetInfo(int BillTypeID)
        {
            // The initial empty HashObject is replaced by whatever SelectFirstRow returns from the
            // session's connection, so the caller's null check sees SelectFirstRow's own result.
            IHashObject re = new HashObject();
            string sql =
                @"SELECT NewStatusPrint,SaveStatusPrint,PostStatusPrint,AfterPostPrint,AfterSavePrint,PrintCount,ExportRecordPrintCount FROM SS_BillPrintSet WHERE BillTypeID=@BillTypeID";

            using (DbHelper dbhelper = new DbHelper(SessionManager.ConnectionString))
            {
                dbhelper.AddParameter("@BillTypeID", BillTypeID);
                re = dbhelper.SelectFirstRow(sql);
            }
            return re;
        }

        /// <summary>
        /// The switch is written only when items contains EnabledCloundPrint; otherwise nothing is
        /// stored, and success is reported in both cases.
        /// </summary>
        public ResultMessageData PrintConfig(IHashObject items)
        {
            ResultMessageData resultMessageData = new ResultMessageData();

            //智能打印相关配置
            if (items.ContainsKey("EnabledCloundPrint"))
            {
                using (Task task = new Task(LoadDataAccess.GetConnection(SessionManager.ConnectionString)))
                {
                    // Updates the IsEnabledCloundPrint row when it exists and inserts it
                    // otherwise, so repeated saves keep a single row for the key.
                    string sql =
@"IF EXISTS(SELECT TOP 1 1 FROM dbo.Sysdefine WHERE CfgKey='IsEnabledCloundPrint')
	                        UPDATE dbo.Sysdefine SET CfgValue=@IsEnabledCloundPrint WHERE CfgKey='IsEnabledCloundPrint'
                            ELSE
	                        INSERT INTO dbo.Sysdefine 
	                        ( ID, CfgKey, CfgValue )
	                        VALUES  ( 12,'IsEnabledCloundPrint',@IsEnabledCloundPrint)	";
                    task.AddParameter("@IsEnabledCloundPrint", items["EnabledCloundPrint"]);
                    task.ExecuteNonQuerySQL(sql);
                }
            }

            resultMessageData.Success();
            return resultMessageData;
        }

        /// <summary>
        /// Reads the switch back as an integer and gives 0 when no Sysdefine row is returned; a
        /// stored value that is not an integer makes int.Parse throw.
        /// </summary>
        public IHashObject LoadPrintConfig()
        {
            IHashObject result = new HashObject();

            using (Task task = new Task(LoadDataAccess.GetConnection(SessionManager.ConnectionString)))
            {
                string sql = @"select CfgValue from Sysdefine where CfgKey='IsEnabledCloundPrint'";
                IHashObject model = task.SelectFirstRow(sql);
                if (model != null)
                {
                    result["IsEnabledCloundPrint"] = int.Parse(model["CfgValue"].ToString());
                    return result;
                }
                result["IsEnabledCloundPrint"] = 0;
            }

            return result;
        }

        /// <summary>
        /// Copies the master configuration into the cloud print settings, using CompanyName as both
        /// the company ID and the company name.
        /// </summary>
        public GraspCloundPrintConfig GraspCloundConfig()
        {
            GraspCloundPrintConfig graspCloundConfig = new GraspCloundPrintConfig();
            MasterConfigModel masterConfig = MasterConfigSession.GetMasterConfig();
            graspCloundConfig.PrintServer = masterConfig.CloudPrintURL;
            graspCloundConfig.PrintCompanyID = masterConfig.CompanyName;
            graspCloundConfig.PrintCompanyName = masterConfig.CompanyName;
            graspCloundConfig.Operator = masterConfig.UserName;
            graspCloundConfig.AppPublicKey = masterConfig.CloudPrintPublicKey;
            graspCloundConfig.AppSecretKey = masterConfig.CloudPrintSecretKey;


            return graspCloundConfig;
        }
    }
}
