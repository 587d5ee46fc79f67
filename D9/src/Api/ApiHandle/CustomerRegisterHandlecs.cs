/*
 * Creates a new account. It fills a D9AccountModel from the request and gives it a random
 * 16-character database name. It then finds the SysTools and Database folders one level above the
 * application folder and passes all three to CreateAccountBLL.CreateAccount. A missing SysTools
 * folder ends the request with code -1 before anything is created. A non-negative ErrorCode from
 * the BLL yields code 1 and a success message; a negative one becomes the response code, with the
 * BLL's CustomData in the message.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Api;
using StructureMap;
using System;
using System.IO;
using System.Security.Cryptography;

namespace D9.Api.ApiHandle
{
    public class CustomerRegisterHandlecs : AbstractApiHandle
    {
        private string companyname = string.Empty;
        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public CustomerRegisterHandlecs(ApiNameValueCollection apiParams) : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            try
            {

            D9AccountModel userrole = new D9AccountModel();

                userrole.RegisterName = this.apiParams["companyname"];
                userrole.pwd = this.apiParams["password"];
                // When companyname is empty, utel is used for both UserCode and FullName.
                userrole.UserCode = this.apiParams["companyname"] == "" ? this.apiParams["utel"] : this.apiParams["companyname"];
                userrole.FullName = this.apiParams["companyname"] == "" ? this.apiParams["utel"] : this.apiParams["companyname"];

            userrole.DealerCode = this.apiParams["dealercode"];
            userrole.PhoneNum = this.apiParams["utel"];
            userrole.VersionNo = this.apiParams["v"];
            // Draws 16 characters from digits and lower- and upper-case letters, which gives 62
            // choices per position and no punctuation.
            userrole.DbName = GetRandomString(16,true,true,true,false,"");

                ApiResponse resp = new ErrorResponse();


                IResultData data = ObjectFactory.GetInstance<IResultData>();
                CreateAccountBLL createAccount=new CreateAccountBLL ();
                string p = System.AppDomain.CurrentDomain.BaseDirectory;
                // Splits on backslash and keeps all but the last two pieces. When the base
                // directory ends with a separator, as it usually does, this climbs one folder. For
                // example, D:\web\api\ splits into D:, web, api and an empty piece, so p becomes
                // D:\web\ and the tools path becomes D:\web\SysTools.
                string[] strs = p.Split('\\');
                p = "";
                for (int i = 0; i < strs.Length - 2; i++)
                {
                    p = p + strs[i] + "\\";
                }
                string sysToolsPath = p + "SysTools";
                string dbBackupsPath = p + "Database";

                // Only SysTools is checked here. The Database path is passed on without an
                // existence check.
                if (!Directory.Exists(sysToolsPath))
                {
                    resp.code =-1;
                    resp.msg = string.Format("目录结构不完整，缺少 SysTools，备份文件路径：{0}\n\n 当前程序路径：{1}", sysToolsPath, AppDomain.CurrentDomain.BaseDirectory);
                    ApiLogs.Error(resp.msg);
                    return resp;
                }


                // An empty dealercode is replaced with master before the account is created.
                if (string.IsNullOrEmpty(userrole.DealerCode) || userrole.DealerCode == "")
                    userrole.DealerCode = "master";

                data = createAccount.CreateAccount(userrole, dbBackupsPath, sysToolsPath);
                

                // Zero counts as success. Success is reported as code 1, not the 0 used by the
                // other handlers.
                if (data.ErrorCode >= 0)
                {
                    resp.code = 1;
                    resp.msg = "账套 " + userrole.FullName + " 注册成功！";
                }
                else
                {
                    resp.code =data.ErrorCode;
                    resp.msg = "账套 " + userrole.FullName + " 注册失败！(" + data.CustomData + ")";
                }


                return resp;

            }
            catch (Exception ex)
            {
                throw new ApiException(-1, string.Format("注册失败！原因： {0} {1}", ex.Message, ""));
            }

        }


        /// <summary>
        /// 获取连接字符串
        /// </summary>
        /// <returns></returns>
        protected static string ConnectionString(D9DBInfo_Model model)
        {
            string connection = "";
            connection = "User ID=" + model.UserName + ";Password=" + model.PassWord +
            ";Initial Catalog=D9;Persist Security Info=True;Data Source=" + model.LinkPath;
            if (!string.IsNullOrWhiteSpace(model.Point))
            {
                connection = connection + "," + model.Point;
            }

            return connection;
        }

        /// <summary>
        /// Seeds System.Random with four bytes from RNGCryptoServiceProvider, then picks each
        /// character uniformly from custom followed by the enabled sets. A length of 0 returns null
        /// rather than an empty string. An empty character set makes Substring throw, because
        /// random.Next(0, 0) returns 0.
        /// </summary>
        public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            byte[] b = new byte[4];
            new RNGCryptoServiceProvider().GetBytes(b);
            Random random = new Random(BitConverter.ToInt32(b, 0));
            string str = null;
            string chars = custom;
            if (useNum == true) { chars += "0123456789"; }
            if (useLow == true) { chars += "abcdefghijklmnopqrstuvwxyz"; }
            if (useUpp == true) { chars += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
            if (useSpe == true) { chars += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
            for (int i = 0; i < length; i++)
            {
                str += chars.Substring(random.Next(0, chars.Length), 1);
            }
            return str;
        }
    }
}
