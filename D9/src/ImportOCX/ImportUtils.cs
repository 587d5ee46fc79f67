/*
 * Supplies import clients with database settings. GetConfig serializes the session's connection
 * string, master connection, database name and user id into a JSON string, and CreateDbHelper
 * builds a DbHelper from a ConnectData. myComparer sorts hash objects by a list of keys.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.BLL;
using Galbenia.Web.Ajax;
using D9.Common;

namespace D9.ImportOCX
{
    [NeedLogin]
    public class ImportUtils : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 创建Dbhelper
        /// </summary>
        /// <param name="connectData"></param>
        /// <returns></returns>
        public static DbHelper CreateDbHelper(ConnectData connectData)
        {
            // Only ConnectionString is used; the other ConnectData fields are ignored here.
            return new DbHelper(connectData.ConnectionString);
        }
        /// <summary>
        /// 获取Config配置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetConfig()
        {
            // Keys are lowercase and timeout is fixed at 3600; the result is returned as a JSON
            // string, not an object.
            HashObject config = new HashObject();
            config["connectionstring"] = SessionManager.ConnectionString;
            config["masterconnectionstring"] = LoadDataAccess.GetMasterConnection();
            config["defaultdatabase"] = SessionManager.DBName;
            config["userid"] = SessionManager.UserID;
            config["timeout"] = 3600;

            return JavaScriptSerializer.CreateInstance().Serialize(config);
        }
    }

    /// <summary>
    /// Carries the settings GetConfig serializes, under PascalCase names.
    /// </summary>
    public class ConnectData
    {
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// 系统数据库连接字符串
        /// </summary>
        public string MasterConnectionString { get; set; }
        /// <summary>
        /// 默认数据库
        /// </summary>
        public string DefaultDatabase { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }
    }

    /// <summary>
    /// Compares the string forms of each key's value in order and returns the first non-zero
    /// result; e.g. keys {"a","b"} with x a=1,b=2 and y a=1,b=3 give 0 on "a", then a negative
    /// value on "2" vs "3".
    /// </summary>
    public class myComparer : System.Collections.Generic.IComparer<IHashObject>
    {
        private string[] keys = new string[] { };
        public myComparer(string[] keys)
        {
            this.keys = keys;
        }

        public int Compare(IHashObject x, IHashObject y)
        {
            int value = 0;
            for (int i = 0; i < keys.Length; i++)
            {
                // String comparison, so numeric values order as text: "10" sorts before "9".
                value = (x)[keys[i]].ToString().CompareTo((y)[keys[i]].ToString());
                if (value != 0)
                {
                    return value;
                }
            }
            // With no keys, or all values equal, the result is 0.
            return value;
        }
    }
}
