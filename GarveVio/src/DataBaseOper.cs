/*
 * Reads and writes the records that bind a lock number (called a dog here) to an account database.
 * Most of them are rows of the D9AccountList table, with a few settings rows kept in the current
 * database. Callers pass connection strings in or rely on static WebDog fields: connection
 * strings, the master and business database names, IsSysEdit and logString. The check methods
 * compare a supplied server or verification date with stored or decrypted dates and return status
 * codes plus a user message through a ref string. For sync, updateSyncParams builds a request
 * dictionary from the stored row. A response dictionary is written back by updateCacheInfo or
 * updateFreshCacheDogData, and the latter calls clearDog on some error codes. Several methods
 * append their exceptions to WebDog.logString, which writeFindDogLog stores on the dog's row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Web.Script;
using System.Data.SqlClient;

namespace GarveVio
{
    /// <summary>
    /// Has no fields of its own; every method opens its own DbHelper and state is shared only
    /// through the database and WebDog's static members.
    /// </summary>
    public static class dataBaseOper
    {
      
        /// <summary>
        /// Returns a status code for the dog: 1 when it has no row with regflag = 1, 2 when the
        /// decrypted end date equals the fixed sentinel, 3 when already past the end date, 4 when 0
        /// to 30 days remain, and 0 when more remain. productName and currentDbConStr play no part
        /// in the result.
        /// </summary>
        public static int getDogRemainDays(string dogNumber, string productName, string sysdataDbConStr, string currentDbConStr, string dogServerDate,ref string retMsg)
        {
            int flag = 0;
            using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                ins_db.AddParameter("@dogServerDate", dogServerDate);
                // There is no WHERE clause, so the supplied server date is written to every row of
                // D9AccountList before the dog is looked up.
                int retCode = ins_db.ExecuteNonQuerySQL(string.Format(@"update D9AccountList set dogserverdate = @dogServerDate"));

                ins_db.AddParameter("@dognumber", dogNumber);
                // Only a registered row counts; if none is found the method returns 1 at once and
                // clears retMsg.
                DataRow returnValue = ins_db.ExecuteFirstRowSQL(@"select * from D9AccountList where DogNumber = @dognumber and regflag = 1");
                if (returnValue == null)
                {
                    //未注册
                    flag = 1;
                    retMsg = "";
                    return flag;
                }

                // The stored end date is decrypted with the dog number as key, and a trailing "
                // 00:00:00" is removed so a date-only value is left for the sentinel comparison
                // below.
                string findate = AppUtils.posOmDecrypt(returnValue["enfindate"].ToString(), dogNumber).Replace(" 00:00:00", "");
                if (findate == "2999-12-01 00:00:00" || findate == "2999-12-01")
                {
                    //加密锁无限期
                    flag = 2;
                    retMsg = "";
                }
                else
                {
                    //日期计算
                    DateTime dogdate = Convert.ToDateTime(dogServerDate);
                    DateTime findateTime = Convert.ToDateTime(findate);
                    // Both sides are cut to .Date, so the time of day is ignored; for example, an
                    // end date 10 days after dogServerDate gives dateDifDays = 10.
                    TimeSpan dateDif = findateTime.Date - dogdate.Date;
                    int dateDifDays = dateDif.Days;
                    // A negative difference means the end date has passed; the message asks the
                    // user to renew.
                    if (dateDifDays < 0)
                    {
                        retMsg = "对不起，您使用的软件已过期，请联系您的软件销售商进行续费，谢谢您的支持！";
                        flag = 3;
                    }
                    // With 10 days left the message shows "10"; with 0 days it shows 今 (today)
                    // instead of a number. Above 30 days neither branch runs, so retMsg keeps
                    // whatever value the caller passed in.
                    if (dateDifDays >= 0 && dateDifDays <= 30)
                    {
                        //到期提醒
                        retMsg = "【欢迎使用本软件】\n\n您使用的软件即将到期，如果不续费该软件将在 " + (dateDifDays == 0 ? "今" : dateDifDays.ToString()) + " 天之后不能使用！\n\n 请联系您的软件销售商进行续费，谢谢您的支持！";
                        flag = 4;

                    }
                }
            }


            // Convert.ToDateTime throws on an unparseable dogServerDate or decrypted date, and the
            // exception is not caught here.
            return flag;
        }
        /// <summary>
        /// 限制天数软件
        /// </summary>
        /// <param name="dogNumber"></param>
        /// <param name="productName"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <returns></returns>
        public static bool getDogLimitDaysOutOfDateRange(string dogNumber,string productName, string sysdataDbConStr,string currentDbConStr,string towsd, ref string retMsg)
        {
            // Returns true and fills retMsg while the unregistered trial is still running: the
            // number of days from the first-use date (regdate) to the verification date must be at
            // least 0 and below the LimitDays value. Example: LimitDays 30, used 12 days, gives
            // true and a message that says 18 days remain. Outside that window the method returns
            // false and retMsg is left unchanged.
            bool GetMusti = false;
            // GetFirstUseData falls back to today's date when no regdate is found, which makes the
            // elapsed days 0 if the verification date is also today.
            DateTime dogdate = GetFirstUseData(dogNumber, productName,sysdataDbConStr);
            DateTime curDate;
            int flag = 0;
            // The verification date comes from towsd through GarveVio.getVerificaDate, not from
            // the local clock. Convert.ToDateTime needs a parseable date string here.
            DateTime d = Convert.ToDateTime(GarveVio.getVerificaDate(towsd));//直接获得验证日期
            curDate = d;
            TimeSpan dateDif = curDate.Date - dogdate.Date;
            int dateDifDays = dateDif.Days;
            // When the dog has no row, maxDays is 0 and the range test below can never pass, so
            // the method returns false.
            int maxDays = getDogLimitDay(dogNumber, sysdataDbConStr);
            //主程序提醒(加密锁还有XX天到期，请注册)
            if (dateDifDays >= 0 && dateDifDays < maxDays)
            {
                if (dateDifDays < maxDays)
                {
                    // Both the remaining count and the elapsed count are shown; with maxDays 30
                    // and dateDifDays 12 the text reads 18 remaining and 12 used, and both dates
                    // are in yyyy-MM-dd form.
                    retMsg = "【欢迎使用本软件】\n\n（1） 您使用的软件还没有被注册，如果不注册该软件将在 " + (maxDays - dateDifDays) + " 天后不能使用！\n\n（2） 首次使用时间为 " + dogdate.ToString("yyyy-MM-dd") + " ，当前服务器时间为 " + curDate.ToString("yyyy-MM-dd") + " ，已使用 " + dateDifDays + " 天，剩余使用时间 " + (maxDays - dateDifDays) + " 天；\n\n（3） 注册后将不再显示本窗口，您的注册会使您的软件更加的完善，同时您的合法权益将得到保障；\n\n（4） 电子注册功能请使用在线注册功能，谢谢您的支持！";
                    flag = 1;
                    GetMusti = true;
                }
                else
                {
                    retMsg = "【欢迎使用本软件】\n\n（1） 您使用的软件还没有被注册，如果不注册该软件将在今天后不能使用！\n\n（2） 首次使用时间为 " + dogdate.ToString("yyyy-MM-dd") + " ，当前服务器时间为 " + curDate.ToString("yyyy-MM-dd") + " ，已使用 " + dateDifDays + " 天；\n\n（3） 注册后将不再显示本窗口，您的注册会使您的软件更加的完善，同时您的合法权益将得到保障；\n\n（4） 电子注册功能请使用在线注册功能，谢谢您的支持！";
                    flag = 1;
                    GetMusti = true;
                }
            }
            return GetMusti;
        }
            

        /// <summary>
        /// 获得当前账套使用的限制天数
        /// </summary>
        /// <param name="dogNumber"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <returns></returns>
        static int getDogLimitDay(string dogNumber,string sysdataDbConStr) {
            // Gives the LimitDays of the first row whose dog number is non-empty and equals
            // dogNumber, or 0 when there is no such row.
            int dateDifDays = 0;

            using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                ins_db.AddParameter("@dogNumber", dogNumber);
                DataRow returnValue = ins_db.ExecuteFirstRowSQL(@"SELECT TOP 1 v.LimitDays FROM dbo.D9AccountList v  WHERE ISNULL(V.dognumber,'')<>'' AND [dogNumber] = @dogNumber");
                if (returnValue != null)
                {
                    dateDifDays = Convert.ToInt32(returnValue["LimitDays"]);
                }
            }
            return dateDifDays;
        }
        #region 获取Sys_Data1的数据信息
        /// <summary>
        /// 获取Sys_Data1的数据信息
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="currentDbConStr"></param>
        /// <returns></returns>
        public static IHashObject GetSysData1Data(string productName, string currentDbConStr)
        {
            // Every key is preset to an empty string, so a setting missing from Sys_Sysdata1 comes
            // back as "" and not as a missing key.
            IHashObject obj = new HashObject();            
            obj["ZCFlag"] = ""; //注册标记--用来和软件中注册完成之后FList.chvOperator(PClient)字段加密判断是否当前计算机已经注册
            obj["UseDate"] = ""; //首次使用日期--程序用来和狗服务器日期比较来判断限制日期
            obj["IfNewDog"] = ""; //狗的注册标记--用来判断当前程序是否可以依照狗文件注册            
            obj["VerificaDate"] = "";//软件最后验证时间
            using (DbHelper ins_db = AppUtils.CreateDbHelper(currentDbConStr))
            {
                DataTable table = ins_db.ExecuteSQL("select * from Sys_Sysdata1 where subname in ('ZCFlag','UseDate','IfNewDog','VerificaDate')");
                // subname is matched without regard to case by lowercasing it; if two rows share a
                // subname, the later row read overwrites the earlier one.
                foreach (DataRow dr in table.Rows)
                {
                    if (dr["subname"].ToString().ToLower() == "zcflag") obj["ZCFlag"] = dr["subvalue"];
                    if (dr["subname"].ToString().ToLower() == "usedate") obj["UseDate"] = dr["subvalue"];
                    if (dr["subname"].ToString().ToLower() == "ifnewdog") obj["IfNewDog"] = dr["subvalue"];
                    if (dr["subname"].ToString().ToLower() == "verificadate") obj["VerificaDate"] = dr["subvalue"];
                }
            }
            return obj;
        }
        #endregion
        #region 以前开始使用时间
        /// <summary>
        /// 以前开始使用时间
        /// </summary>
        /// <param name="dogNumber"></param>
        /// <param name="productName"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <returns></returns>
        public static DateTime GetFirstUseData(string dogNumber,string productName, string sysdataDbConStr)
        {
            // Today's date is the default first-use date; it is used when the lookup yields no
            // regdate value.
            DateTime UseDate = DateTime.Now.Date;
            // The try/finally disposes the helper just as a using block would, including when the
            // query throws.
            DbHelper p = AppUtils.CreateDbHelper(sysdataDbConStr);
            try
            {
                p.AddParameter("@dogNumber", dogNumber);
                IHashObject obj = p.SelectFirstRow(@"select regdate from D9AccountList where  dogNumber=@dogNumber");
                // GetValue returns today's date when regdate is absent, so callers always get a
                // DateTime.
                UseDate = obj.GetValue<DateTime>("regdate", DateTime.Now.Date);
            }
            finally { if (p != null) p.Dispose(); }
            return UseDate;
        }
        #endregion
        public static int checkDogIsExists(string productName, string masterDbConStr) {
            // Returns 1 if any row in the master connection's own D9AccountList has a non-empty
            // dog number, otherwise 0. The database name comes from the connection string and is
            // placed in square brackets.
            int flag = 0;
            using (DbHelper ins_db = AppUtils.CreateDbHelper(masterDbConStr)) {
                DataRow returnValue = ins_db.ExecuteFirstRowSQL(string.Format(@"select top 1 * from [{0}].dbo.d9accountlist where isnull(dognumber,'')<>''", AppUtils.getDbName(masterDbConStr)));
                if (returnValue != null)
                {
                    flag = 1;
                }
            }
            return flag;
        }
        public static void createProInfo(string productName, string currentDbConStr)
        {
            // Stores the plain value 7 in Sys_SysData under subno 3, and the form produced by
            // AppUtils.MakeValidate with a new Random in Sys_SysData1 under subno 15. Both updates
            // go out as one batch.
            int proInfoValue = 7;
            int encryptProInfoValue = AppUtils.MakeValidate(new Random(), 0, proInfoValue, 0);
            using (DbHelper ins_db = AppUtils.CreateDbHelper(currentDbConStr))
            {
                ins_db.AddParameter("@proInfoValue", proInfoValue);
                ins_db.AddParameter("@encryptProInfoValue", encryptProInfoValue);
                ins_db.AddParameter("@subNo",3);
                ins_db.AddParameter("@subNo1", 15);
                int retCode = ins_db.ExecuteNonQuerySQL(
                    @"update Sys_SysData set subvalue = @proInfoValue where subno = @subNo;
                                                update Sys_SysData1 set subvalue = @encryptProInfoValue where subno = @subNo1;");
            }
        }
        public static int writeValidatePro(int isUseAcSystem,string erpDogNo ,string CentificateNo, string CentificateNum,  string isTopDog, string CorpTel, string Mobil,
            string EMail, bool isSstages,string isSstagesEndDate,
            int accountNum, string zcInfo, string companyName, int personCount,Random rd ,int ver)
        {
            // Calls two stored procedures on the current database and returns -5 if either return
            // value is non-zero, otherwise 0. The account-system flag, version, account count and
            // person count pass through AppUtils.MakeValidate with the caller's Random before
            // being sent.
            int k = 0;
            using (DbHelper ins_db = AppUtils.CreateDbHelper(WebDog.descCurrentDbStr))
            {
                ins_db.AddParameter("@isUseAcSystem", AppUtils.MakeValidate(rd, 0, isUseAcSystem, 0).ToString());
                ins_db.AddParameter("@erpDogNo", erpDogNo);               
                ins_db.AddParameter("@CentificateNo", CentificateNo);
                ins_db.AddParameter("@CentificateNum", CentificateNum);
                ins_db.AddParameter("@IsTopDog", isTopDog);
                ins_db.AddParameter("@CorpTel", CorpTel);
                ins_db.AddParameter("@Mobil", Mobil);
                ins_db.AddParameter("@EMail", EMail);
                ins_db.AddParameter("@isSstages", isSstages);
                ins_db.AddParameter("@isSstagesEndDate", isSstagesEndDate);
                // Gp_WriteAcNum_Pro receives the encoded account-system flag together with the
                // lock and contact fields added above.
                int retCode = ins_db.ExecuteReturnValueProcedure("Gp_WriteAcNum_Pro");
        
                // The value is built as three encoded parts joined as ver + "|" + 12 + "@" +
                // accountNum, each part from its own MakeValidate call.
                ins_db.AddParameter("@chvValidateNum", AppUtils.MakeValidate(rd, 0, ver, 0).ToString() + "|" + AppUtils.MakeValidate(rd, 0, 12, 0).ToString() + "@" + AppUtils.MakeValidate(rd, 0, accountNum, 0).ToString());
                // Here the person count goes into the second MakeValidate argument with a final
                // argument of 1, unlike the other calls, which pass the value third and end with
                // 0.
                ins_db.AddParameter("@chvOpCounter", AppUtils.MakeValidate(rd, personCount, 0, 1).ToString());
                ins_db.AddParameter("@chvZCInfo", zcInfo);
                ins_db.AddParameter("@chvCompanyName", companyName);                
                int retCode2 = ins_db.ExecuteReturnValueProcedure("gp_WriteValdateNum_Pro");
                // A non-zero return value from either procedure marks the whole write as failed.
                if (retCode != 0 || retCode2 != 0)
                    k = -5;

            }
            return k;
        }
        public static IHashObject loginValidateDogDb()
        {
            // Reads the D9AccountList row of the business database WebDog.ywDb from the master
            // database named in WebDog.masterDb, using the system-data connection. The result is
            // whatever SelectFirstRow returns when no row matches.
            IHashObject obj;
            using (DbHelper p = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr))
            {
                p.AddParameter("@ztVersion", WebDog.ztVersion);
                p.AddParameter("@ywDb", WebDog.ywDb);
                obj = p.SelectFirstRow(string.Format(@" SELECT   * 
                                                              FROM    [{0}].dbo.D9AccountList 
                                                              WHERE    dbName=@ywDb",WebDog.masterDb));
            }
            return obj;
        }

        public static void updateValidateRuleDb(string ztVersion) {

            // Sets IsSysEdit to 0 on every row of the given product version in the master
            // database.
            using (DbHelper ins_db = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr)) {
                ins_db.AddParameter("@ztVersion", ztVersion);
                ins_db.ExecuteNonQuerySQL(string.Format(@"  UPDATE  [{0}].dbo.D9AccountList 
                                                                SET     IsSysEdit=0  
                                                                WHERE    ztVersion=@ztVersion",WebDog.masterDb));
                // The static WebDog.IsSysEdit is set to match the rows just written.
                WebDog.IsSysEdit = 0;
            }
        
        }
        public static IHashObject loadConfigDb() {
            // Loads the cached license fields for WebDog.ywDb; the SQL comments give the names of
            // the dictionary keys each column corresponds to. A null issysedit is read as 0.
            IHashObject retHo = null;
            using (DbHelper ins_db = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr)) {
               ins_db.AddParameter("@ywDb", WebDog.ywDb);
               retHo = ins_db.SelectFirstRow(string.Format(@"
                                                    SELECT  dognumber,
	                                                        registioncode ,
                                                            isnull(issysedit,0) issysedit,
	                                                        rydays,                         --验证天数 rgday 
                                                            enrydays,                       --加密验证天数 desRgDay
	                                                        rydate,                         --最后一次验证更新日期 rgcheckdate
	                                                        enrydate,                       
                                                            expiringdate,
                                                            enexpiringdate,
                                                            usernumber,
                                                            enusernumber,
                                                            dogserverdate
                                                     FROM   [{0}].dbo.d9accountlist
                                                     WHERE  dbName = @ywDb",WebDog.masterDb));
            }
            return retHo;
        }


        /// <summary>
        /// 加密锁中是否已经存在了相同的狗的信息
        /// </summary>
        /// <param name="productName"></param>
        /// <param name="par"></param>
        /// <param name="sysdataDbConStr"></param>
        /// <returns></returns>
        public static int checkDogIsExists(string productName, IHashObject par, string sysdataDbConStr) {
            // Returns 6 when some other non-empty dog number is already stored for the same
            // dbname, otherwise 0. The dog's own number is excluded, so rebinding the same dog is
            // not counted. Example: a row holds dog A for database X and par holds dog B for X, so
            // the count is 1 and the result is 6.
            int flag = 0;
            using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                ins_db.AddParameter("@DogNumber", par.GetValue<string>("dognumber"));
                ins_db.AddParameter("@dbname", par.GetValue<string>("dbname"));
                int retCode = ins_db.ExecuteIntSQL(string.Format(@"SELECT COUNT(*) 
                                                     FROM   [{0}].dbo.D9AccountList 
                                                     WHERE  ISNULL(dognumber,'')<>'' 
                                                            AND dognumber<>@DogNumber and dbname=@dbname",AppUtils.getDbName(sysdataDbConStr)));
                if (retCode>0)
                    flag = 6; //已经存在
            }
            return flag;
        }

        /// <summary>
        /// 发送狗数据的错误日志信息
        /// </summary>
        /// <param name="dogNo"></param>
        public static void writeFindDogLog(string dogNo) {
            // Does nothing when no log text has built up. Otherwise it writes WebDog.logString to
            // the row of the given dog. The connection is the current database, but the table is
            // named through the system-data database name. logString is not cleared afterwards.
            if (string.IsNullOrEmpty(WebDog.logString)) return;            
            using (DbHelper ins_db = AppUtils.CreateDbHelper(WebDog.descCurrentDbStr))
            {
                ins_db.AddParameter("@dogLog", WebDog.logString);
                ins_db.AddParameter("@dogNo", dogNo);
                string sql = string.Format(@"update  [{0}].dbo.D9AccountList set dogLog =@dogLog where DogNumber=@dogNo ", AppUtils.getDbName(WebDog.descSysdataDbStr));
                int i = ins_db.ExecuteNonQuerySQL(sql);
            }
       
        }
        public static void updateCacheInfo(ref Dictionary<string, object> dogData, IHashObject par, string sysdataDbConStr, string productName, string ywDbName)
        {
            // Upserts the lock data held in dogData into the row keyed by ywDbName and records the
            // outcome in dogData["DogErrorCode"]. Every dictionary key read below must be present,
            // and the date values must parse, or the catch block runs.
            string dbName = AppUtils.getDbName(sysdataDbConStr);
            
            try {
                using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
                {
                    ins_db.AddParameter("@DogNumber",dogData["dognumber"]);
                    // The registration code is stored encrypted with the dog number as key;
                    // updateSyncParams decrypts it the same way.
                    ins_db.AddParameter("@RegistionCode", AppUtils.posOmEncrypt(dogData["registercode"].ToString(), dogData["dognumber"].ToString()));
                    ins_db.AddParameter("@UserNumber", dogData["allowusercount"]);
                    ins_db.AddParameter("@EnUserNumber", dogData["desallowusercount"]);
                    ins_db.AddParameter("@RegisterName", dogData["companyname"]);
                    ins_db.AddParameter ("@ExpiringDate", DateTime.Parse(dogData["enddate"].ToString()).ToString("yyyy-MM-dd"));
                    ins_db.AddParameter("@EnExpiringDate", dogData["desenddate"]);
                    ins_db.AddParameter("@AccountNumber", dogData["accountnumber"]);
                    ins_db.AddParameter("@regFlag", dogData["regflag"]);
                    // regDate uses regtime when it is non-empty and otherwise falls back to
                    // firstusedate; both are written as yyyy-MM-dd HH:mm:ss.
                    ins_db.AddParameter("@regDate", string.IsNullOrEmpty(dogData["regtime"].ToString()) ? DateTime.Parse(dogData["firstusedate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Parse(dogData["regtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    // ztVersion is "7" only for the product name "D9", and "0" for every other
                    // product.
                    ins_db.AddParameter("@ztVersion", productName == "D9" ? "7" : "0");
                    ins_db.AddParameter("@Version", productName);
                    ins_db.AddParameter("@LimitDays", dogData["limitday"]);
                    ins_db.AddParameter("@RyDays", dogData["rgday"]);
                    ins_db.AddParameter("@EnRyDays", dogData["desrgday"]);
                    ins_db.AddParameter("@RyDate", DateTime.Parse(dogData["rgcheckdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    ins_db.AddParameter("@EnRyDate", dogData["desrgcheckdate"]);
                    ins_db.AddParameter("@ywDbName", ywDbName);
                    ins_db.AddParameter("@DogServerDate", DateTime.Parse(dogData["DogServerDate"].ToString()).ToString("yyyy-MM-dd"));
                    ins_db.AddParameter("@EnFinDate", dogData["desd9enddate"]);
                    ins_db.AddParameter("@islimitlogin", dogData["islimitlogin"]);

                    // If a row exists for the business database it is updated in place; otherwise
                    // a new row is inserted. Both branches set IsSysEdit to 1 and Deleted to 0.
                    // Only the UPDATE branch writes RegisterName, EnRyDays and regFlag.
                    string script = string.Format(@"DECLARE @Error INT=0                                              

                                                IF EXISTS (SELECT TOP 1 1 FROM [{0}].dbo.D9AccountList WHERE DbName = @ywDbName)
                                                BEGIN
                                                    UPDATE  [{0}].dbo.D9AccountList
                                                    SET     DogNumber = @DogNumber,
                                                            RegistionCode=@RegistionCode,
                                                            RegDate=@regDate,
                                                            ExpiringDate=@ExpiringDate,
                                                            EnExpiringDate=@EnExpiringDate,
                                                            RyDays=@RyDays,
                                                            EnRyDays=@EnRyDays,
                                                            RyDate=@RyDate,
                                                            EnRyDate=@EnRyDate,
                                                            UserNumber=@UserNumber,
                                                            EnUserNumber=@EnUserNumber,
                                                            IsSysEdit=1,
                                                            RegisterName=@RegisterName,
                                                            LimitDays=@LimitDays,
                                                            regFlag=@regFlag,
                                                            ztVersion=@ztVersion,
                                                            Deleted=0,
                                                            DogServerDate = @DogServerDate,
                                                            AccountNumber = @AccountNumber,
                                                            EnFinDate = @EnFinDate,
                                                            islimitlogin = @islimitlogin
                                                    WHERE   DbName = @ywDbName	     
                                                END 
                                                ELSE 
                                                BEGIN 
                                                    INSERT INTO [{0}].dbo.D9AccountList
                                                    ( 
                                                        DogNumber ,
                                                        RegistionCode ,
                                                        ExpiringDate ,
                                                        EnExpiringDate ,
                                                        RyDays,
                                                        RyDate ,
                                                        EnRyDate ,
                                                        Deleted,
                                                        UserNumber ,
                                                        EnUserNumber,                                                        
                                                        ztVersion,
                                                        IsSysEdit,
                                                        DbName,
                                                        DogServerDate,
                                                        AccountNumber,
                                                        EnFinDate,
                                                        islimitlogin,
                                                        RegDate,
                                                        LimitDays
                                                    )VALUES( 
                                                        @DogNumber , 
                                                        @RegistionCode , 
                                                        @ExpiringDate ,
                                                        @EnExpiringDate , 
                                                        @RyDays, 
                                                        @RyDate , 
                                                        @EnRyDate , 
                                                        0 , 
                                                        @UserNumber, 
                                                        @EnUserNumber,                                                         
                                                        @ztVersion,
                                                        1,
                                                        @ywDbName,
                                                        @DogServerDate,
                                                        @AccountNumber,
                                                        @EnFinDate,
                                                        @islimitlogin,
                                                        @regDate,
                                                        @LimitDays
                                                    )
                                                 END ",dbName);
                    // The integer result of the batch becomes DogErrorCode, the key that
                    // updateFreshCacheDogData tests against "0".
                    dogData["DogErrorCode"] = ins_db.ExecuteIntSQL(script);               
                }
            }
            catch (Exception ex) {
                // On any exception, including a missing key or an unparseable date, the code is
                // set to 2 and a log entry with the dog number, the message and the time is
                // appended.
                dogData["DogErrorCode"] = 2;
                WebDog.logString += "※" + string.Format("激活保存狗信息dogNo:{0},报错原因:{1}/{2}", dogData["dognumber"].ToString(), ex.Message, AppUtils.getCurrentTime());
            }
        }
        /// <summary>
        /// 检查加密锁是否已绑定
        /// </summary>
        /// <param name="dogNumber"></param>
        /// <param name="sysdataDbConStr"></param>
       public static bool checkDogIsBind(string dogNumber,string sysdataDbConStr) {
           // Returns true when any row in the system-data database holds this dog number, whatever
           // its dbName. On an exception it logs the error and returns false.
           string dbName = AppUtils.getDbName(sysdataDbConStr);
           try
           {
               IHashObjectList objLst = new HashObjectList();
               using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
               {
                   ins_db.AddParameter("@dogNumber", dogNumber);                  
                   objLst = ins_db.Select(string.Format(@"SELECT TOP 1 1 FROM [{0}].dbo.D9AccountList WHERE dognumber=@dogNumber", dbName));
               }
               // TOP 1 1 yields at most one row, so a count above zero means the dog is bound.
               return objLst.Count > 0;
           }
           catch (Exception ex) {
               WebDog.logString += "※" + string.Format("checkDogIsBind Error：{0}/{1}", ex.Message, AppUtils.getCurrentTime());
               return false;              
           }
       }
       /// <summary>
       /// 删除或解绑加密锁
       /// </summary>
       /// <param name="dogNumber"></param>
       /// <param name="productName"></param>
       /// <param name="sysdataDbConStr"></param>
       /// <param name="ywDbName"></param>
      public static void clearDog(string dogNumber, string productName, string sysdataDbConStr, string ywDbName)
       {

           // Resets the binding fields of the row for ywDbName: the dog number, registration code,
           // server date and end date become empty, regFlag and islimitlogin become 0, and
           // UserNumber becomes 1. Only ywDbName selects the row. Errors are logged and not
           // rethrown.
           string dbName = AppUtils.getDbName(sysdataDbConStr);
           using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
           {
               try
               {
                   string script = string.Format(@"UPDATE  [{0}].dbo.[D9AccountList]  
                                                 SET    DogNumber='',
                                                        RegistionCode='',
                                                        regFlag = 0,
                                                        UserNumber = 1,
                                                        RegisterName = '',
                                                        islimitlogin = 0,
                                                        DogServerDate = '',
                                                        EnFindate = '' 
                                                 WHERE  dbName = @ywDbName", dbName);
                   ins_db.AddParameter("@ywDbName", ywDbName);
                   int retCode = ins_db.ExecuteIntSQL(script);
               }
               catch (Exception ex)
               {
                   WebDog.logString += "※" + string.Format("DeleteDog Error={0}/{1}", ex.Message, AppUtils.getCurrentTime());

               }
           }
       
       }

      /// <summary>
      /// 强制检查
      /// </summary>
      /// <param name="sysdataDbConStr"></param>
      /// <param name="productName"></param>
      /// <param name="dogNo"></param>
      /// <param name="flag"></param>
      /// <returns></returns>
      public static Dictionary<string, object> updateSyncParams(string sysdataDbConStr, string productName,string dogNo="", int flag = 1)
      {
          // Builds the sync request for a stored dog. The dictionary stays empty when no row has
          // that dog number, and the default "" matches only rows whose dog number is empty. The
          // stored registration code is decrypted with the dog number before it is sent.
          string dbName = AppUtils.getDbName(sysdataDbConStr);
          Dictionary<string, object> dogData = new Dictionary<string, object>();
          string uuid = AppUtils.GetHardWareInfoHash();
          IHashObject obj;
          using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
          {
               ins_db.AddParameter("@dognumber", dogNo);
                obj = ins_db.SelectFirstRow(
                    string.Format(@"SELECT dognumber,registioncode FROM [{0}].dbo.D9AccountList WHERE dognumber=@dognumber", dbName));
          }
          if (obj != null)
          {
              dogData.Add("requestStamp", "");
              dogData.Add("dogNumber", obj.GetValue<string>("dognumber")); //狗编号
              dogData.Add("registerCode", AppUtils.posOmDecrypt(obj.GetValue<string>("registioncode"), obj.GetValue<string>("dognumber"))); //注册码
              dogData.Add("dcompname", "");//公司名称
              // The "flag" entry is always "1" here, whatever value is passed for the flag
              // parameter.
              dogData.Add("flag", "1");//原始查，还是更新限制天数查
              dogData.Add("version", productName);//程序名 
              dogData.Add("uuid", AppUtils.GetHardWareInfoHash());
          }
          return dogData;
      }

      /// <summary>
      /// 保存更新狗的完整信息 ，注册码，启用人数，可用时间等
      /// </summary>
      /// <param name="sysdataDbConStr"></param>
      /// <param name="productName"></param>
      /// <param name="updateData"></param>
      /// <param name="ywDbName"></param>
      /// <param name="flag"></param>
      /// <returns></returns>
      public static int updateFreshCacheDogData(string sysdataDbConStr, string productName, Dictionary<string, object> updateData, string ywDbName, int flag = 1) {
          // When DogErrorCode is "0", updates the row that matches both the dog number and
          // ywDbName and returns 0. Otherwise it returns the error code itself, after clearing the
          // binding for codes 8192 and 2048. Any exception returns 2.
          string dbName = AppUtils.getDbName(sysdataDbConStr);
          string dogNumber = string.Empty;
          try
          {
              if (updateData["DogErrorCode"].ToString() == "0")
              {
                  dogNumber = updateData["dognumber"].ToString();
                  using (DbHelper p = AppUtils.CreateDbHelper(sysdataDbConStr)) {
                      p.AddParameter("@UserNumber", updateData["allowusercount"]);
                      p.AddParameter("@RegisterName", updateData["companyname"]);
                      p.AddParameter("@ExpiringDate", DateTime.Parse(updateData["enddate"].ToString()).ToString("yyyy-MM-dd"));
                      // EnUserNumber is computed here by encrypting allowusercount with the dog
                      // number and converting it to upper case. updateCacheInfo, by contrast,
                      // takes desallowusercount as given.
                      p.AddParameter("@EnUserNumber", AppUtils.posOmEncrypt(updateData["allowusercount"] + "", dogNumber).ToUpper());
                      p.AddParameter("@EnExpiringDate", updateData["desenddate"]);
                      p.AddParameter("@AccountNumber", updateData["accountnumber"]);
                      p.AddParameter("@regDate", string.IsNullOrEmpty(updateData["regtime"].ToString()) ? DateTime.Parse(updateData["firstusedate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Parse(updateData["regtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                      p.AddParameter("@LimitDays", updateData["limitday"]);
                      // When the decrypted end date equals the sentinel, RyDays is forced to
                      // "99999" and EnRyDays to its encrypted form. That value is what
                      // isOffLineDog looks for.
                      p.AddParameter("@RyDays", AppUtils.posOmDecrypt(updateData["desd9enddate"].ToString(), dogNumber) == "2999-12-01" ? "99999" : updateData["rgday"]);
                      p.AddParameter("@EnRyDays", AppUtils.posOmDecrypt(updateData["desd9enddate"].ToString(), dogNumber) == "2999-12-01" ? AppUtils.posOmEncrypt("99999", dogNumber) : updateData["desrgday"]);
                      p.AddParameter("@RyDate", DateTime.Parse(updateData["rgcheckdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                      p.AddParameter("@EnRyDate", updateData["desrgcheckdate"]);
                      p.AddParameter("@DogNumber", dogNumber);
                      p.AddParameter("@RegistionCode", AppUtils.posOmEncrypt(updateData["registercode"].ToString(), dogNumber));
                      p.AddParameter("@Version", productName);
                      p.AddParameter("@ywDbName", ywDbName);
                      p.AddParameter("@regFlag", updateData["regflag"]);
                      // Unlike updateCacheInfo, ztVersion is always 7 here, whatever productName
                      // is.
                      p.AddParameter("@ztVersion", 7);
                      p.AddParameter("@DogServerDate", DateTime.Parse(updateData["DogServerDate"].ToString()).ToString("yyyy-MM-dd"));
                      p.AddParameter("@EnFinDate", updateData["desd9enddate"]);
                      p.AddParameter("@islimitlogin", updateData["islimitlogin"]);

                      string script = string.Format(@" UPDATE [{0}].dbo.D9AccountList
                                                      SET   RegistionCode=@RegistionCode,
                                                            RegDate=@regDate,
                                                            ExpiringDate=@ExpiringDate,
                                                            EnExpiringDate=@EnExpiringDate,
                                                            RyDays=@RyDays,
                                                            EnRyDays=@EnRyDays,
                                                            RyDate=@RyDate,
                                                            EnRyDate=@EnRyDate,
                                                            UserNumber=@UserNumber,
                                                            EnUserNumber=@EnUserNumber,
                                                            IsSysEdit=1,
                                                            RegisterName=@RegisterName,
                                                            LimitDays=@LimitDays,
                                                            regFlag=@regFlag,
                                                            ztVersion=@ztVersion,
                                                            Deleted=0,
                                                            DogServerDate = @DogServerDate,
                                                            AccountNumber = @AccountNumber,
                                                            EnFinDate = @EnFinDate,
                                                            islimitlogin = @islimitlogin
                                                    WHERE   DogNumber=@DogNumber
                                                            AND dbName = @ywDbName", dbName);
                      p.ExecuteNonQuerySQL(script);
                      return 0;
                  }
              }
              else
              {
                  //如果加密锁已经不可用,清理加密锁信息
                  if (updateData["DogErrorCode"].ToString() == "8192" || updateData["DogErrorCode"].ToString() == "2048") // 无法找到狗  --存在的狗，但与硬件信息已经不符合 --加密锁已过期
                  {
                      // clearDog picks the row by ywDbName alone, so the still-empty dogNumber
                      // passed here does not change which row is cleared.
                      clearDog(dogNumber, productName, sysdataDbConStr, ywDbName);
                  }
                  // This unboxing cast needs DogErrorCode to hold a boxed int; a string or any
                  // other type throws, and the catch returns 2.
                  return (int)updateData["DogErrorCode"];
              }
          }
          catch (Exception) {
              return 2;
          }        
      }

      /// <summary>
      /// 查找总对狗的错误信息
      /// </summary>
      /// <param name="productName"></param>
      /// <param name="sysdataDbConStr"></param>
      /// <param name="logString"></param>
      public static void writeFxMasterDbLog(string productName, string sysdataDbConStr, string logString) {            
            // Overwrites productLog in RwxSysadmin for the row whose version equals productName;
            // the earlier text is replaced, not appended to.
            using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
            {
                ins_db.AddParameter("@productName", productName);
                ins_db.AddParameter("@logString",logString);
                int retCode = ins_db.ExecuteNonQuerySQL("update RwxSysadmin set productLog = @logString where [version] = @productName");
            }
      
      }

      public static void updateDogServerDate(string dogServerDate, string sysdataDbConStr) {            
            // With no WHERE clause, every row of D9AccountList gets the new server date.
            using (DbHelper ins_db = AppUtils.CreateDbHelper(sysdataDbConStr))
            {                
                ins_db.AddParameter("@dogServerDate", dogServerDate);
                int retCode = ins_db.ExecuteNonQuerySQL(string.Format(@"update D9AccountList set dogServerDate = @dogServerDate"));
            }      
      }
      /// <summary>
      /// 离线锁 开启天数限制软件后，初始化离线锁功能
      /// </summary>
      /// <param name="towsd"></param>
      /// <returns></returns>
      public static bool isOffLineDog(string towsd) {
            // Runs only when the row for WebDog.ywDb has rydays '99999', the value
            // updateFreshCacheDogData writes for an unlimited end date. It then stamps rydate and
            // enrydate with the current verification date, updates the server date of every row,
            // and returns true; otherwise it returns false.
            bool isupdate = false;
            
            using (DbHelper ins_db = AppUtils.CreateDbHelper(WebDog.descSysdataDbStr))
            {
                ins_db.AddParameter("@ywDb", WebDog.ywDb);
                IHashObject ho = ins_db.SelectFirstRow(string.Format(@"
                                                    SELECT  top 1
                                                            dognumber,
	                                                        registioncode ,
                                                            isnull(issysedit,0) issysedit,
	                                                        rydays,                         --验证天数 rgday 
                                                            enrydays,                       --加密验证天数 desRgDay
	                                                        rydate,                         --最后一次验证更新日期 rgcheckdate
	                                                        enrydate,                       
                                                            expiringdate,
                                                            enexpiringdate,
                                                            usernumber,
                                                            enusernumber,
                                                            dogserverdate
                                                     FROM   [{0}].dbo.d9accountlist
                                                     WHERE  dbName = @ywDb
                                                            AND rydays = '99999'", WebDog.masterDb));
                if (ho != null)
                {
                    //当rydate与toServerDate相等时，验证日期没法发生变化 
                    //解决方法为产品启动时，记录加密锁的一个时间点
                    string rydate = DateTime.Parse(GarveVio.getVerificaDate(towsd)).ToString("yyyy-MM-dd HH:mm:ss");
                    string enrydate = AppUtils.posOmEncrypt(rydate, ho["dognumber"].ToString());

                    ins_db.AddParameter("@rydate",rydate);
                    ins_db.AddParameter("@enrydate", enrydate);
                    ins_db.AddParameter("@ywDbName", WebDog.ywDb);
                    int retCode = ins_db.ExecuteNonQuerySQL(string.Format(@"update [{0}].dbo.d9accountlist set rydate = @rydate,enrydate = @enrydate where dbName = @ywDbName", WebDog.masterDb));
                    // This runs on a second connection, opened while the outer helper is still in
                    // scope, and writes the verification date to every row's dogServerDate.
                    updateDogServerDate(GarveVio.getVerificaDate(towsd), WebDog.descSysdataDbStr);
                    isupdate = true;
                }
            }            
            return isupdate;
      }

    }
}
