/*
 * Serves the mini-program side of the store: it keeps the local server-address record and the list
 * of mini-program users in the database, and pushes every change to a remote web service whose
 * host is hard-coded in two places. Handlers take a dynamic JSON payload, read or write the tables
 * scoped by the inherited D9PhoneCode value, and wrap the outcome in
 * PublicParmBackClass.WebBackResult with status "1" or "0". Address saves write locally first and
 * then upload the address plus the account list. User saves and deletes check the remote service
 * before or after the local write, and undo or skip the local change when the remote answer is not
 * the expected success text. GETPage and POSTPage carry out every remote call and unwrap the XML
 * response to plain text.
 */
using SoltaVel.DBManager;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Xml;

namespace SoltaVel.CodeClass.WebClass.MethodClass
{
    /// <summary>
    /// D9微商城-小程序用
    /// </summary>
    public class D9WebMiniProgram : WebBaseClass
    {
       public HttpResponseMessage GetUserPCInfo(Object jsonData)
       {
            // GetPCInfo supplies the rows, so the list only holds address records for the current
            // D9PhoneCode and may be empty.
            DataTable dt = GetPCInfo();
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            pairs.Add("TableList", dt);
            return PublicParmBackClass.WebBackResult("1", "", pairs);
       }

       /// <summary>
       /// Inserts the address record for this D9PhoneCode or updates it if one already exists,
       /// uploads it to the remote service, and returns the stored SysID.
       /// </summary>
       public HttpResponseMessage SaveAddress(dynamic jsonData)
       {
            try
            {
                string sysID = jsonData.FormAddress.sysID.ToString().Trim();
                string linkAddress = jsonData.FormAddress.linkAddress.ToString().Trim();
                string port = jsonData.FormAddress.port.ToString().Trim();
                string comName = jsonData.FormAddress.comName.ToString().Trim();
                string tel = jsonData.FormAddress.tel.ToString().Trim();
                string people = jsonData.FormAddress.people.ToString().Trim();
                string provinceName = jsonData.FormAddress.provinceName.ToString().Trim();
                string cityName = jsonData.FormAddress.cityName.ToString().Trim();
                // The province and city are joined into one Area value, so "Guangdong" and
                // "Shenzhen" are stored as "Guangdong,Shenzhen".
                string area = provinceName + "," + cityName;

                // One anonymous object feeds every query below; each statement uses only the
                // parameters it names.
                Object param = new
                {
                    SysID = sysID,
                    ComName = comName,
                    Area = area,
                    People = people,
                    Tel = tel,
                    LinkAddress = linkAddress,
                    Port = port,
                    d9phonecode = D9PhoneCode
                };
                string strsql = "";
                // Whether to update or insert depends only on whether any row exists for this
                // D9PhoneCode, not on whether the caller sent a SysID.
                strsql = string.Format(@"SELECT SysID FROM [D9Master].[dbo].[MdD9_UserPCInfo] WHERE d9phonecode=@d9phonecode");
                DataTable dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
                if (dt.Rows.Count > 0)
                {
                    // The update also matches on the posted SysID, so a missing or wrong SysID
                    // affects zero rows and the method falls through to the failure result.
                    strsql = string.Format(@"   UPDATE [D9Master].[dbo].[MdD9_UserPCInfo] 
                                                SET Compary=@ComName,Area=@Area,Person=@People,Mobile=@Tel,PCUrl=@LinkAddress,PCPort=@Port 
                                                WHERE SysID=@SysID AND d9phonecode=@d9phonecode ");
                }
                else
                {
                    strsql = string.Format(@" INSERT  INTO [D9Master].[dbo].[MdD9_UserPCInfo] ( Compary, Area, Person, Mobile, PCUrl,PCPort,d9phonecode )
                                                VALUES  ( @ComName, @Area, @People, @Tel, @LinkAddress,@Port,@d9phonecode );");
                }

                // The upload happens only after a row was written; if it throws, the catch below
                // returns status "0" even though the local row is already saved.
                if (SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(strsql, param, null, 60, null) > 0)
                {
                    //处理服务器的客户数据
                    UploadAddressServer("save", "");

                    // Reads the SysID back because a fresh insert does not return it; if several
                    // rows share the code, the first row returned is used.
                    strsql = string.Format(@"SELECT SysID FROM [D9Master].[dbo].[MdD9_UserPCInfo] WHERE d9phonecode=@d9phonecode");
                    dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
                    string Sysid = "";
                    if (dt.Rows.Count > 0)
                    {
                        Sysid = dt.Rows[0]["SysID"].ToString();
                    }
                    Dictionary<string, object> pairs = new Dictionary<string, object>();
                    pairs.Add("SysID", Sysid);
                    return PublicParmBackClass.WebBackResult("1", "", pairs);
                }

                // Reached when the write affected no rows, for example an update whose SysID does
                // not match.
                return PublicParmBackClass.WebBackResult("0", "", "保存失败!");
            }
            catch (Exception ex)
            {
                return PublicParmBackClass.WebBackResult("0", ex.Message, "");
            }

            
       }

       /// <summary>
       /// Reads every address row for the current D9PhoneCode; both GetUserPCInfo and
       /// UploadAddressServer rely on it, and the upload path reads only its first row.
       /// </summary>
       public DataTable GetPCInfo()
       {
            Object param = new
            {
                d9phonecode = D9PhoneCode
            };
            string strsql = string.Format(@"SELECT  SysID, Compary, Industry, Area, Person, Mobile, PCUrl, PCPort,
                                                    WXSerUrl, Comment,d9phonecode
                                            FROM    [D9Master].[dbo].[MdD9_UserPCInfo] WHERE d9phonecode=@d9phonecode");
            return SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
       }

       #region class
       /// <summary>
       /// Payload serialized to JSON for the remote ComparyBaseInfoVersion call; Codenumber carries
       /// D9PhoneCode and Version a fixed string.
       /// </summary>
       public class PcInfoModel
        {
            public string Codenumber { get; set; }
            public string SysID { get; set; }

            public string Compary { get; set; }

            public string Industry { get; set; }

            public string Area { get; set; }

            public string Person { get; set; }

            public string Mobile { get; set; }

            public string PCUrl { get; set; }

            public string PCPort { get; set; }

            public string Comment { get; set; }

            public string WXSerUrl { get; set; }

            public string Version { get; set; }
        }

        /// <summary>
        /// Smaller payload used only for the remote DeleteUserPCInfo call: the deleted SysID plus
        /// D9PhoneCode as PCID.
        /// </summary>
        public class PCInfoModel
        {

            public string SysID { get; set; }

            public string PCID { get; set; }

        }

        /// <summary>
        /// One entry per account row sent to UserPCZTyBaseInfo; GetZT(string) fills it so that
        /// SysID gets the account's d9phonecode column and D9PhoneCode gets its UserCode column.
        /// </summary>
        public class UserPCZTModel
        {
            /// <summary>
            /// 手机码
            /// </summary>		
            public string SysID { get; set; }
            public string PCID { get; set; }
            public string ZTDBName { get; set; }
            public string ZTName { get; set; }
            public string StartDate { get; set; }
            public string LastDate { get; set; }
            public string State { get; set; }
            public string Comment { get; set; }

            public string D9PhoneCode { get; set; }
        }

        /// <summary>
        /// Shape of a mini-program user row with the same columns as MdD9_UserSmallPro.
        /// </summary>
        public class UserWeChatModel
        {
            public string SysID { get; set; }
            public string WeChatID { get; set; }
            public string LoginID { get; set; }
            public string Mobile { get; set; }
            public string Person { get; set; }
            public string State { get; set; }
            public string CreateTime { get; set; }
            public string Comment { get; set; }

        }

        /// <summary>
        /// JSON payload for the remote user endpoints, built by UploadServerMiniProgramUserInfo
        /// from one user row plus the first account row.
        /// </summary>
        public class WxSmallProModel
        {
            public string ZTDBName { get; set; }

            public string ZTName { get; set; }

            public string Codenumber { get; set; }
            public string SysID { get; set; }
            public string PassWord { get; set; }

            /// <summary>
            /// Filled only on updates, with the password stored locally before the change, so the
            /// remote side gets both old and new values.
            /// </summary>
            public string OldPassWord { get; set; }

            public string LoginID { get; set; }
            public string Mobile { get; set; }
            public string Person { get; set; }
            public string State { get; set; }
            public string Comment { get; set; }
            /// <summary>
            /// Timestamp of the upload in "yyyy-MM-dd HH:mm:ss" form, not the row's creation time.
            /// </summary>
            public string Cfilldt { get; set; }
        }

        /// <summary>
        /// 省
        /// </summary>
        public class Province
        {
            /// <summary>
            /// 省ID
            /// </summary>
            public string PID { get; set; }
            /// <summary>
            /// 省名称
            /// </summary>
            public string ProvinceName { get; set; }
        }

        /// <summary>
        /// 市
        /// </summary>
        public class City
        {
            /// <summary>
            /// 市ID
            /// </summary>
            public string CID { get; set; }
            /// <summary>
            /// 省ID
            /// </summary>
            public string PID { get; set; }
            /// <summary>
            /// 市名称
            /// </summary>
            public string CityName { get; set; }
            /// <summary>
            /// 邮编
            /// </summary>
            public string ZipCode { get; set; }
        }
        #endregion

        /// <summary>
        /// Mirrors the local address record to the remote service: "delete" sends only the removed
        /// SysID, and any other type sends the full current record and then the account list.
        /// </summary>
        public void UploadAddressServer(string type, string SysID)
        {

            // The same host is hard-coded again in UploadServerMiniProgramUserInfo, so both must
            // change together.
            string url = "miniapp.example";
            string pcid = D9PhoneCode;

            // SysID is used only on this branch; the save path reads its own SysID from the
            // database instead.
            if (type == "delete") {
                string jsonvalue = Newtonsoft.Json.JsonConvert.SerializeObject(new PCInfoModel
                {
                    SysID = SysID,
                    PCID = pcid
                });
                // The JSON goes in the query string, so it must be escaped; characters like braces
                // and quotes would otherwise break the URL.
                GETPage("https://" + url + "/manage/WebService.asmx/DeleteUserPCInfo?jsonvalue=" + Uri.EscapeDataString(jsonvalue));
                return;
            }
            PcInfoModel pi = new PcInfoModel();
            // Only the first row is read, so this path throws if no address row exists for this
            // D9PhoneCode; SaveAddress calls it only after a successful write, when a row is
            // present.
            DataTable dt = GetPCInfo();
            string Version = "V7.0.0";
            pi.Codenumber = pcid;
            pi.SysID = dt.Rows[0]["SysID"].ToString();
            pi.Compary = dt.Rows[0]["Compary"].ToString();
            pi.Industry = "";
            pi.Area = dt.Rows[0]["Area"].ToString();
            pi.Person = dt.Rows[0]["Person"].ToString();
            pi.Mobile = dt.Rows[0]["Mobile"].ToString();
            if (dt.Rows[0]["PCUrl"].ToString().Contains("http://") || dt.Rows[0]["PCUrl"].ToString().Contains("https://"))
            {
                pi.PCUrl = dt.Rows[0]["PCUrl"].ToString();
            }
            else
            {
                pi.PCUrl = "http://" + dt.Rows[0]["PCUrl"].ToString();
            }
            pi.PCPort = dt.Rows[0]["PCPort"].ToString();
            pi.Comment = "";
            pi.WXSerUrl = "";
            pi.Version = Version;
            string jsonvalue1 = Newtonsoft.Json.JsonConvert.SerializeObject(pi, new Newtonsoft.Json.JsonConverter[] { 
                new Newtonsoft.Json.Converters.DataTableConverter()
            });
            // The response text is not checked, so a remote refusal leaves the local save
            // standing.
            GETPage("https://" + url + "/manage/WebService.asmx/ComparyBaseInfoVersion?jsonvalue=" + Uri.EscapeDataString(jsonvalue1));
            // Passes the host as WXSerUrl, so the account list goes to the same remote service
            // right after the address.
            GetZT(url);
        }

        /// <summary>
        /// Builds one UserPCZTModel per active account of this D9PhoneCode and posts the list to
        /// the remote service, returning the unwrapped response text, which UploadAddressServer
        /// ignores.
        /// </summary>
        private string GetZT(string WXSerUrl)
        {
            List<UserPCZTModel> lst = new List<UserPCZTModel>();
            string PCID = D9PhoneCode;
            Object param = new {
                d9phonecode=D9PhoneCode
            };
            // Deleted='0' limits the list to live accounts; the query matches the one in the
            // parameterless GetZT overload.
            string strsql = " SELECT AId, UserCode, FullName, DbName, d9phonecode FROM [D9Master].[dbo].[D9AccountList] WHERE d9phonecode=@d9phonecode AND Deleted='0' ";
            DataTable dtd9accountlist = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);

            if (dtd9accountlist.Rows.Count > 0)
            {
                for (int i = 0; i < dtd9accountlist.Rows.Count; i++)
                {
                    UserPCZTModel model = new UserPCZTModel();
                    model.Comment = "";
                    model.PCID = PCID;
                    // StartDate and LastDate are both set to today in "yyyy-MM-dd" form on every
                    // upload, not read from the account row.
                    model.StartDate = DateTime.Now.ToString("yyyy-MM-dd");
                    model.State = "0";
                    model.SysID = dtd9accountlist.Rows[i]["d9phonecode"].ToString();
                    model.ZTDBName = dtd9accountlist.Rows[i]["DbName"].ToString();
                    model.ZTName = dtd9accountlist.Rows[i]["FullName"].ToString();
                    model.D9PhoneCode= dtd9accountlist.Rows[i]["UserCode"].ToString();
                    model.LastDate = DateTime.Now.ToString("yyyy-MM-dd");
                    lst.Add(model);
                }
            }

            // With no accounts the list is empty and serializes as "[]", which is still posted.
            string jsonvalue1 = Newtonsoft.Json.JsonConvert.SerializeObject(lst, new Newtonsoft.Json.JsonConverter[]{
                new Newtonsoft.Json.Converters.DataTableConverter()
            });
            // Unlike the other remote calls this one uses POST with the JSON as a form field, so a
            // long account list does not have to fit in a URL.
            return POSTPage("https://" + WXSerUrl + "/manage/WebService.asmx/UserPCZTyBaseInfo", "jsonvalue=" + Uri.EscapeDataString(jsonvalue1));
        }


        /// <summary>
        /// Deletes the address row by SysID within the current D9PhoneCode, and tells the remote
        /// service only when a row was actually removed.
        /// </summary>
        public HttpResponseMessage DeleteAddress(dynamic jsonData)
        {
            string SysID = jsonData.SysID.ToString().Trim();
            // The d9phonecode filter keeps a caller from deleting another code's row by SysID
            // alone.
            Object param = new { SysID, d9phonecode = D9PhoneCode };
            string strsql = "DELETE FROM [D9Master].[dbo].[MdD9_UserPCInfo] WHERE SysID=@SysID AND d9phonecode=@d9phonecode";
            if (SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(strsql, param, null, 60, null) > 0)
            {
                // The local row is already gone at this point; an exception from the remote call
                // is not caught here.
                UploadAddressServer("delete", SysID);
                return PublicParmBackClass.WebBackResult("1", "删除成功!", "");
            }
            else
            {
                return PublicParmBackClass.WebBackResult("0", "删除失败!", "");
            }

        }

        /// <summary>
        /// 获取可选用户列表
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public HttpResponseMessage GetD9SelectUser(Object jsonData)
        {
            string strsql = "";
            // Lists users that are not stopped, not deleted and whose SysType is not '8', for
            // choosing the login user a mini-program account is linked to.
            strsql = string.Format(@"SELECT LoginID,LoginName FROM dbo.MdD9_User WHERE SysType<>'8' AND IsStop='0' AND Deleted='0';");
            DataTable dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, null, null, 60, null);
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            pairs.Add("TableList", dt);
            return PublicParmBackClass.WebBackResult("1", "", pairs);
        }

        /// <summary>
        /// 获取小程序用户列表
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public HttpResponseMessage GetMiniUserData(dynamic jsonData)
        {
            // Returns one page of active mini-program users plus the total count, with optional
            // name and SysID filters built into a shared WHERE fragment.
            string strwhere = "";
            //页数
            int iPage = Convert.ToInt32(jsonData.Page.ToString().Trim());
            //页大小
            int iPageSize = Convert.ToInt32(jsonData.PageSize.ToString().Trim());
            //姓名
            string strName = jsonData.StrName.ToString().Trim();
            //SysID
            string strSysID = jsonData.SysID.ToString().Trim();

            // Both parameters are always bound even when their filter is left out; the name is
            // wrapped in % signs so "Li" matches any Person containing "Li".
            Object param = new
            {
                StrName = "%" + strName + "%",
                SysID = strSysID
            };

            // Empty inputs add no condition, so with both empty every active user is counted and
            // paged.
            if (!string.IsNullOrEmpty(strName))
            {
                strwhere += " AND Person LIKE @StrName ";
            }
            if (!string.IsNullOrEmpty(strSysID))
            {
                strwhere += " AND USP.SysID=@SysID ";
            }

            // The count runs as a separate query on the same filter, so Total ignores paging.
            string strsql = string.Format(@" SELECT  USP.SysID FROM MdD9_UserSmallPro USP WHERE State = '0' {0} ", strwhere);
            DataTable dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
            int iCount = dt.Rows.Count;//总行数

            // Paging skips the first (Page-1)*PageSize SysIDs in SysID order and takes the next
            // PageSize: Page 3 with PageSize 10 excludes the first 20 matches and returns matches
            // 21 to 30. The same filter fragment fills both {2} slots, so the skipped set and the
            // result set agree.
            strsql = string.Format(@"SELECT TOP {0} USP.SysID, USP.LoginID, USP.PassWord, USP.Person, USP.Mobile, USP.State, USP.CreateTime, USP.Comment,U.LoginName
                                            FROM    MdD9_UserSmallPro USP
                                            LEFT JOIN dbo.MdD9_User U ON U.LoginID = USP.LoginID AND U.Deleted='0' AND U.IsStop='0'
                                            WHERE   USP.State = '0' {2}
                                                    AND USP.SysID NOT IN ( SELECT TOP {1} USP.SysID
                                                                       FROM     MdD9_UserSmallPro USP
                                                                       WHERE    State = '0' {2}
                                                                       ORDER BY SysID )
                                            ORDER BY SysID ", iPageSize, (iPage - 1) * iPageSize, strwhere);

            dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            pairs.Add("Total", iCount);
            pairs.Add("TableList", dt);
            return PublicParmBackClass.WebBackResult("1", "", pairs);
        }

        /// <summary>
        /// Creates a mini-program user when sysID is empty, otherwise updates that user; both paths
        /// must register with the remote service, and the order of local and remote writes differs
        /// between them.
        /// </summary>
        public HttpResponseMessage SaveAddMiniUser(dynamic jsonData)
        {
            try
            {
                string sysID = jsonData.FormUser.sysID.ToString().Trim();
                string Mobile = jsonData.FormUser.userTel.ToString().Trim();
                string Person = jsonData.FormUser.userName.ToString().Trim();
                string PassWord = jsonData.FormUser.passWord.ToString().Trim();
                string phoneUser = jsonData.FormUser.phoneUser.ToString().Trim();

                // operation is set again in both branches below; "new" or "update" also selects
                // the branch in UploadServerMiniProgramUserInfo.
                string writeSql = "";
                string msg = "";
                string operation = "new";
                string strsql = "";
                Object param = new
                {
                    SysID = sysID,
                    LoginID = phoneUser,
                    Mobile = Mobile,
                    Person = Person,
                    PassWord = PassWord
                };
                // Mobile must be unique among active users; on update the user's own row is
                // excluded so keeping the same number is allowed.
                strsql = string.Format(@" SELECT SysID FROM MdD9_UserSmallPro WHERE State='0' AND Mobile=@Mobile {0} ", string.IsNullOrEmpty(sysID) ? "" : " AND SysID<>@SysID ");
                if (SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null).Rows.Count > 0)
                {
                    //手机号码重复
                    return PublicParmBackClass.WebBackResult("0", "手机号重复!", "");
                }

                // Person gets the same uniqueness check, which the insert path below depends on
                // when it looks up the new SysID by Person.
                strsql = string.Format(@" SELECT SysID FROM MdD9_UserSmallPro WHERE State='0' AND Person=@Person {0} ", string.IsNullOrEmpty(sysID) ? "" : " AND SysID<>@SysID ");
                if (SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null).Rows.Count > 0)
                {
                    //登录用户名重复
                    return PublicParmBackClass.WebBackResult("0", "登录用户名重复!", "");
                }

                DataTable dt = new DataTable();
                string oldpass = "";
                if (!string.IsNullOrEmpty(sysID))
                {
                    operation = "update";
                    // Reads the stored password before it is overwritten, so the remote edit call
                    // can receive the old value.
                    strsql = string.Format(@" SELECT ISNULL(PassWord,'') PassWord FROM dbo.MdD9_UserSmallPro WHERE SysID=@SysID ");
                    DataTable dtp = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
                    if (dtp.Rows.Count > 0) oldpass = dtp.Rows[0]["PassWord"].ToString();
                    writeSql = string.Format(@"UPDATE dbo.MdD9_UserSmallPro SET LoginID=@LoginID,PassWord=@PassWord,Person=@Person,Mobile=@Mobile
                                                WHERE SysID=@SysID AND State='0'");
                }
                else
                {
                    operation = "new";
                    // New rows start active with State '0' and CreateTime as text in "yyyy-MM-dd
                    // hh:mi:ss" form via style 120.
                    writeSql = string.Format(@"INSERT  INTO dbo.MdD9_UserSmallPro ( LoginID, PassWord, Person, Mobile, State,
                                                                                     CreateTime, Comment )
                                                VALUES  ( @LoginID, @PassWord, @Person, @Mobile, '0', CONVERT(VARCHAR(50),GETDATE(),120), '' );");
                }

                if(operation== "update")
                {
                    // Selects the bound parameters back as a one-row table with the same columns
                    // the upload reads, so the new values can be sent without touching the stored
                    // row.
                    strsql = "select @LoginID LoginID,@PassWord PassWord,@Mobile Mobile,@Person Person,0 State,@SysID SysID,'' Comment";
                    dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
                    // On update the remote service is asked first and the local row is changed
                    // only if it answers with the success text, so a remote refusal leaves both
                    // sides unchanged.
                    msg = UploadServerMiniProgramUserInfo(dt, operation, oldpass);
                    if (msg == "保存成功")
                    {
                        if (SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(writeSql, param, null, 60, null) > 0)
                        {
                            return PublicParmBackClass.WebBackResult("1", "", "修改成功!");
                        }
                        else
                        {
                            return PublicParmBackClass.WebBackResult("0", "修改失败!", "");
                        }
                    }
                    else
                    {
                        return PublicParmBackClass.WebBackResult("0", msg, "");
                    }
                }
                else
                {
                    // On insert the local row is written first because its SysID is needed for the
                    // remote payload.
                    if (SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(writeSql, param, null, 60, null) > 0)
                    {
                        // The new SysID is found by Person among active rows, which the earlier
                        // Person check keeps to a single match.
                        strsql = string.Format(@" SELECT ISNULL(SysID,'') SysID FROM dbo.MdD9_UserSmallPro WHERE Person=@Person AND State='0' ");
                        DataTable dtp = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
                        if (dtp.Rows.Count > 0) sysID = dtp.Rows[0]["SysID"].ToString();
                        strsql = "select @LoginID LoginID,@PassWord PassWord,@Mobile Mobile,@Person Person,0 State,@SysID SysID,'' Comment";
                        // A fresh parameter object is used because sysID was empty when param was
                        // built and now holds the new id.
                        dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, new { SysID = sysID, LoginID = phoneUser, Mobile = Mobile, Person = Person, PassWord = PassWord }, null, 60, null);
                        msg = UploadServerMiniProgramUserInfo(dt, operation, oldpass);
                        if (msg == "保存成功")
                        {
                            return PublicParmBackClass.WebBackResult("1", "", "新增成功!");
                        }
                        else
                        {
                            // When the remote service refuses a new user, the local row is set to
                            // State '1', which the active-only queries ignore, so the insert is
                            // undone without deleting it.
                            writeSql = "UPDATE MdD9_UserSmallPro SET State='1' WHERE SysID=@SysID AND State='0' ";
                             SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(writeSql, new { SysID = sysID }, null, 60, null);
                            return PublicParmBackClass.WebBackResult("0", msg, "");
                        }
                    }
                    else
                    {
                        return PublicParmBackClass.WebBackResult("0", "新增失败!", "");
                    }
                }

           }
           catch (Exception ex)
           {
                // Any exception, including one from the database, becomes status "0" with its
                // message.
                return PublicParmBackClass.WebBackResult("0", ex.Message, "");
           }

        }

        /// <summary>
        /// Unregisters an active user from the remote service and marks the local row inactive only
        /// after the remote side confirms.
        /// </summary>
        public HttpResponseMessage DeleteMiniUser(dynamic jsonData)
        {
            string strsql = "";
            bool blnok = false;
            string sysID = jsonData.SysID.ToString().Trim();
            Object param = new
            {
                SysID = sysID
            };

            // If no active row has this SysID, the table is empty and the upload below throws on
            // Rows[0]; its catch returns the exception text, which is not the success text, so the
            // method reports failure.
            DataTable dt = SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(@"SELECT SysID, LoginID, PassWord, Person, Mobile, State, CreateTime, Comment FROM dbo.MdD9_UserSmallPro WHERE State='0' AND SysID=@SysID ", param, null, 60, null);

            string msg = UploadServerMiniProgramUserInfo(dt, "delete","");
            // The local State change to '1' runs only on the exact remote success text for
            // removal.
            if (msg == "解除成功")
            {
                strsql = @" UPDATE MdD9_UserSmallPro SET State='1' WHERE SysID=@SysID ";
                if (SQLDBManger.getDbDapperHelper(DbName).ExecuteNonQuery(strsql, param, null, 60, null) > 0) blnok = true; else blnok = false;
            }
            if (blnok)
            {
                return PublicParmBackClass.WebBackResult("1", "删除成功!", "");
            }
            else
            {
                return PublicParmBackClass.WebBackResult("0", "删除失败!", "");
            }

        }

        /// <summary>
        /// 上传数据到服务端
        /// </summary>
        /// <param name="dt">小程序用户数据</param>
        /// <returns></returns>
        public string UploadServerMiniProgramUserInfo(DataTable dt, string operation,string oldPassWord)
        {
            // Sends one user row to the remote service for "new", "update" or any other value,
            // treated as delete, and returns a message string whose exact text callers compare
            // against fixed success texts.
            try
            {
                string url = "miniapp.example";
                // The parameterless GetZT reads the accounts, and only the first row's DbName is
                // sent, so this throws into the catch when no account exists.
                DataTable dtzt = GetZT();
                string PCID = D9PhoneCode;
                string msg = "";
                // Every field comes from row 0 of dt, so callers must pass a table with at least
                // one row in the user column layout.
                WxSmallProModel model = new WxSmallProModel
                {
                    Cfilldt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    LoginID = dt.Rows[0]["LoginID"].ToString(),
                    Codenumber = PCID,
                    PassWord = dt.Rows[0]["PassWord"].ToString(),
                    OldPassWord= oldPassWord,
                    Mobile = dt.Rows[0]["Mobile"].ToString(),
                    Person = dt.Rows[0]["Person"].ToString(),
                    State = dt.Rows[0]["State"].ToString(),
                    SysID = dt.Rows[0]["SysID"].ToString(),
                    Comment = dt.Rows[0]["Comment"].ToString(),
                    ZTDBName = dtzt.Rows[0]["DbName"].ToString(),
                    ZTName = D9ZtName
                };
                string jsonvalue = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                // A new user takes three remote steps in order: mobile check, password check, then
                // registration; any non-"true" answer stops the chain and becomes the message.
                if (operation == "new")
                {
                    // A "true" answer here is read as the mobile being free to bind for this PCID;
                    // anything else gives the fixed already-bound message.
                    string strbool = GETPage("https://" + url + "/manage/WebService.asmx/CheckSmallProMobile?mobile=" + Uri.EscapeDataString(dt.Rows[0]["Mobile"].ToString()) + "&pcid=" + Uri.EscapeDataString(PCID));

                    if (strbool == "true")
                    {
                        string strbool1 = GETPage("https://" + url + "/manage/WebService.asmx/CheckSmallProPass?mobile=" + Uri.EscapeDataString(dt.Rows[0]["Mobile"].ToString()) + "&pcid=" + Uri.EscapeDataString(PCID) + "&pass=" + Uri.EscapeDataString(dt.Rows[0]["PassWord"].ToString()));
                        if (strbool1 == "true")
                        {
                            // The answer is lowercased, so "True" and "TRUE" also count as
                            // success.
                            string strbool2 = GETPage("https://" + url + "/manage/WebService.asmx/WxProUserBaseInfo?jsonvalue=" + Uri.EscapeDataString(jsonvalue)).ToLower();
                            if (strbool2.ToLower() == "true")
                            {
                                msg = "保存成功";
                            }
                            else
                            {
                                msg = strbool2;
                            }
                        }
                        else
                        {
                            msg = strbool1;
                        }
                    }
                    else
                    {
                        msg = "当前手机号已被其他服务器绑定，请联系总部客服解绑后再绑定新服务器。";
                    }


                }
                else if (operation == "update")
                {
                    // Updates repeat the mobile check but skip the password check.
                    string strbool = GETPage("https://" + url + "/manage/WebService.asmx/CheckSmallProMobile?mobile=" + Uri.EscapeDataString(dt.Rows[0]["Mobile"].ToString()) + "&pcid=" + Uri.EscapeDataString(PCID));
                    if (strbool == "true")
                    {
                        string strbool2 = GETPage("https://" + url + "/manage/WebService.asmx/WxProUserEditBaseInfo?jsonvalue=" + Uri.EscapeDataString(jsonvalue));
                        // The edit endpoint answers with codes: "1" saved, "2" wrong password,
                        // anything else a generic failure.
                        if (strbool2 == "1")
                        {
                            msg = "保存成功";
                        }
                        else if(strbool2=="2")
                        {
                            msg = "密码错误";
                        }
                        else
                        {
                            msg = "保存失败";
                        }
                    }
                    else
                    {
                        msg = "已存在相同手机号码用户, 请重新录入";
                    }

                }
                else
                {
                    // Every operation other than "new" or "update" lands here and calls the remote
                    // delete endpoint with the full user payload.
                    string strbool2 = GETPage("https://" + url + "/manage/WebService.asmx/DeleteSmallProUser?jsonvalue=" + Uri.EscapeDataString(jsonvalue)).ToLower();
                    if (strbool2.ToLower() == "true")
                    {
                        msg = "解除成功";
                    }
                    else
                    {
                        msg = strbool2;
                    }
                }
                return msg;
                
            }
            catch (Exception ex)
            {
                // Network or parse errors return the exception text instead of throwing, so
                // callers see it as just another failure message.
                return ex.Message;
            }
        }

        /// <summary>
        /// Lists the non-deleted account rows for the current D9PhoneCode; the upload reads the
        /// DbName of the first one.
        /// </summary>
        public DataTable GetZT()
        {
            Object param = new
            {
                d9phonecode = D9PhoneCode
            };
            //获取账套信息，用于提交服务器
            string strsql = " SELECT AId, UserCode, FullName, DbName, d9phonecode FROM [D9Master].[dbo].[D9AccountList] WHERE d9phonecode=@d9phonecode AND Deleted='0' ";
            return SQLDBManger.getDbDapperHelper(DbName).QueryToDataTable(strsql, param, null, 60, null);
        }

        /// <summary>
        /// 省份列表
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public HttpResponseMessage GetProvincelist(Object jsonData)
        {
            // Provinces come from an XML file at the site root; no database is used.
            List<Province> provincelist = new List<Province>();
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the loader does not fetch external entities or DTDs the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(HttpContext.Current.Server.MapPath("~/") + "省市区.xml");
            // Each child element of the ProvinceCity root is one province, and its element name is
            // used as both the ID and the display name.
            foreach (XmlNode xn in doc.SelectSingleNode("/ProvinceCity").ChildNodes)

            {
                provincelist.Add(new Province { PID = xn.Name, ProvinceName = xn.Name });
            }
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            pairs.Add("TableList", provincelist);
            return PublicParmBackClass.WebBackResult("1", "", pairs);
        }

        /// <summary>
        /// 城市列表
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public HttpResponseMessage GetCitylist(dynamic jsonData)
        {
            // Returns the cities of the province whose element name equals PID; an unknown PID
            // yields an empty list.
            string PID = jsonData.PID.ToString().Trim();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            List<City> citylist = new List<City>();
            doc.Load(HttpContext.Current.Server.MapPath("~/") + "省市区.xml");
            // The loop scans all provinces rather than selecting by name, so a province element
            // appearing twice contributes the cities of both.
            foreach (XmlNode pn in doc.SelectNodes("/ProvinceCity/*"))
            {
                if (pn.Name != PID) continue;
                foreach (XmlNode xn in pn.SelectNodes("City"))

                {

                    // The city's Name attribute serves as both CID and CityName; ZipCode stays
                    // unset, and a City element without a Name attribute throws.
                    citylist.Add(new City { CID = xn.Attributes["Name"].Value, PID = PID, CityName = xn.Attributes["Name"].Value });
                }
            }
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            pairs.Add("TableList", citylist);
            return PublicParmBackClass.WebBackResult("1", "", pairs);
        }


        /// <summary>
        /// Posts form-encoded data and returns the inner text of the XML response's root element;
        /// the ASMX-style reply shown as a string element holding "true" comes back as "true".
        /// </summary>
        public static string POSTPage(string url, string data)
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);

            req.Method = "POST";
            byte[] dataArray = Encoding.UTF8.GetBytes(data);

            // ContentLength must be set before the request stream is opened, and it counts UTF-8
            // bytes, not characters.
            req.ContentLength = dataArray.Length;
            req.ContentType = "application/x-www-form-urlencoded";
            using (Stream requestStream = req.GetRequestStream())
            {
                requestStream.Write(dataArray, 0, dataArray.Length);
                requestStream.Close();
            }
            // The response is read as XML even though the request was a plain form post, so a
            // non-XML reply throws.
            using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
            {
                XmlTextReader reader = new XmlTextReader(sr);
                reader.XmlResolver = null;
                // MoveToContent skips the XML declaration and whitespace, so ReadInnerXml returns
                // the content of the root element rather than an empty string.
                reader.MoveToContent();
                // Escaped angle brackets are turned back into real ones, so an XML or HTML string
                // the service returns inside the root element comes back readable.
                return reader.ReadInnerXml().Replace("&lt;", "<").Replace("&gt;", ">");
            }
        }
        /// <summary>
        /// Same response handling as POSTPage but for a plain GET; the callers compare its result
        /// with literal texts such as "true", "1" or "2".
        /// </summary>
        public static string GETPage(string strURL)
        {
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(strURL);
            HttpWebResponse reponse = (HttpWebResponse)req.GetResponse();
            // With no resolver set, entities the response refers to are not fetched from outside.
            XmlTextReader reader = new XmlTextReader(reponse.GetResponseStream());
            reader.XmlResolver = null;
            reader.MoveToContent();
            // The reader is closed, but the HttpWebResponse itself is not disposed, so each call
            // holds its connection until it is collected.
            string strClass = reader.ReadInnerXml().Replace("&lt;", "<").Replace("&gt;", ">");
            reader.Close();
            return strClass;
        }

    }
}
