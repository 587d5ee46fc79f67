/*
 * Static readers for account metadata: the session database's licensed user count from D9Master's
 * D9AccountList, the accounts that carry a dog number, and one sys_sysdata value from a named
 * database, plus a private decryptor for hex-encoded DES text. Each method opens and disposes its
 * own Task.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Model;
using System.IO;
using System.Security.Cryptography;
using D9.Common;
namespace D9.BLL
{
    public class GetZTInfo
    {
        public static D9ZTInfoModel ZtInfo()
        {
            D9ZTInfoModel Model = new D9ZTInfoModel();
            using (Task task = new Task(SessionManager.ConnectionString))
            {

                // isnull makes a NULL UserNumber read as 1; only UserNumber is copied into the
                // model.
                string sql = "select isnull(UserNumber,1) as UserNumber,isnull(ExpiringDate,'') as ExpiringDate from  D9Master.dbo.D9AccountList where dbname=@dbname";
                task.AddParameter("@dbname", SessionManager.DBName);
                DataRow dr = task.ExecuteFirstRowSQL(sql);

                // int.Parse throws when the stored value is not a whole number.
                Model.UserCount = int.Parse(dr["UserNumber"] == null ? "" : dr["UserNumber"].ToString());
            }
            return Model;

        }
        public static IHashObjectList GetRandomDbName()
        {
            IHashObjectList hashObject;
            using (Task task = new Task(LoadDataAccess.GetConnection("D9Master".ToLower())))
            {
                // Returns only rows where both dognumber and dbname are non-empty.
                string sql = "select dognumber ,dbname,enrydays,dogserverdate from d9accountlist where isnull(dognumber,'')<>'' and isnull(dbname,'')<>''  ";
                hashObject = task.Select(sql);
            }
            return hashObject;
        }
        /// <summary>
        /// Key and IV are both the first eight ASCII characters of vkInfo; the hex text becomes
        /// bytes, is decrypted, and the result is decoded as GB2312.
        /// </summary>
        private static string pmDcr(string str, string vkInfo) //vkInfo:解密因子
        {
            try
            {
                DESCryptoServiceProvider mydes = new DESCryptoServiceProvider();
                mydes.Key = System.Text.Encoding.ASCII.GetBytes(vkInfo.Substring(0, 8));
                mydes.IV = System.Text.Encoding.ASCII.GetBytes(vkInfo.Substring(0, 8));
                //在写入内存流时，由于字符是两个为一个字节，所以字符串长度除2
                byte[] arry = new byte[str.Length / 2]; //把需要解密的字符串放到密文数组中
                // Each pair of hex digits becomes one byte, so "0A1B" gives 0x0A and 0x1B; an odd
                // trailing digit is ignored.
                for (int i = 0; i < str.Length / 2; i++)
                {
                    //每隔两位解密，返回一个unit32整数
                    int m = Convert.ToInt32(str.Substring(i * 2, 2), 16);
                    //把unit32这个整数加入CodeString密文字符串
                    arry[i] = (byte)m;
                }
                MemoryStream ms = new MemoryStream();
                //创建加密流，从密文字符串流出解密后的数据
                CryptoStream StreamDcr = new CryptoStream(ms, mydes.CreateDecryptor(), CryptoStreamMode.Write);
                //逐字节从加密流写入内存流
                StreamDcr.Write(arry, 0, arry.Length);
                StreamDcr.FlushFinalBlock();
                ms.Close();

                //返回set中的值
                return System.Text.Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
            }
            catch
            {
                // Any failure, such as a key shorter than eight characters, a non-hex pair or bad
                // padding, returns "0".
                return "0";
            }
        }

        public static IHashObject GetSysInfo(string dbName, string subName)
        {
            string sql = string.Empty;
            IHashObject data = new HashObject();
            // This default with an empty subvalue is returned when opening or querying fails,
            // since the catch swallows the exception.
            data["subvalue"] = "";
            try
            {
                using (Task t = new Task(LoadDataAccess.GetConnection(dbName)))
                {
                    sql = "select subvalue from sys_sysdata where subname =@subname  ";
                    t.AddParameter("@subname", subName);
                    data = t.SelectFirstRow(sql);
                }
            }
            catch
            {

            }
            return data;
        }
    }
}
