/*
 * Works out per-edition values (edition code, series number, executable name, product code) from
 * the Build and Revision parts of the application version. It also reads version settings once
 * from the application configuration and keeps process-wide static state. Finally, it loads SQL
 * Server credentials from an encoded file beside the executable. Most getters switch on
 * producename, so the Build number decides every per-edition value. GetConnerctionStr calls
 * CheckSqlServerVersion and writes connectionStr, server, uid and pwd only after that check
 * passes.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ElreRia.UpgradePackage
{ 
    class InitProduceInfo
    {
        public static string producename
        {
            get {
                Version v = new Version(Application.ProductVersion);
                if (v.Build == 80) return "A8";
                else if (v.Build == 30) return "V3";
                else if (v.Build == 10) return "V1";
                else return "";
            }
        }

        public static bool isTop
        {
            get
            {
				Version version = new Version(Application.ProductVersion);
                if (version.MinorRevision == 1) return true;
                else return false;
            }
        }

        /// <summary>
        /// Only A8 and V3 have a series number; V1 and unknown editions get an empty string, and
        /// pSeriesPw follows the same split.
        /// </summary>
        public static string pSeries
        {
            get {
                switch (producename)
                {
                    case "A8":
                        return "611";
                    case "V3":
                        return "612";
                }
                return "";
            }
        }

        public static string pSeriesPw
        {
            get
            {
                switch (producename)
                {
                    case "A8":
                        return "A8_SERIES_PASSWORD_PLACEHOLDER";
                    case "V3":
                        return "V3_SERIES_PASSWORD_PLACEHOLDER";
                }
                return "";
            }
        }

        /// <summary>
        /// Same Revision test as isTop: "920" for x.x.x.1, otherwise an empty string.
        /// </summary>
        public static string versioninfo
        {
            get
            {
                Version version = new Version(Application.ProductVersion);
                if (version.MinorRevision == 1) return "920";
                else return "";
            }
        }

        public static string dbtablename {
            get {
                return "D9ZTinfo";
            }
        }

        /// <summary>
        /// Read once when the class is first touched; a missing key makes ToString throw inside the
        /// type initializer, so any later use of InitProduceInfo fails with
        /// TypeInitializationException.
        /// </summary>
        private static string newestVersion = System.Configuration.ConfigurationManager.AppSettings["newestVersion"].ToString();
        public static string newdbversion {
            get {                     
                return newestVersion;
            }
        }

        private static string newestMVersion = System.Configuration.ConfigurationManager.AppSettings["newestMVersion"].ToString();
        public static string newdbmversion
        {
            get
            {
                return newestMVersion;
            }
        }

        public static string dogname
        {
            get
            {
                switch (producename)
                {
                    case "A8":
                        return "A8Dog.exe";
                    case "V3":
                        return "V3Dog.exe";
                    case "V1":
                        return "V1Dog.exe";
                }
                return "";
            }
        }

        public static string newversion = System.Configuration.ConfigurationManager.AppSettings["version"].ToString();
        /// <summary>
        /// Splits newversion on every read, so "9.1,9.2" returns two entries; all three known
        /// editions get the same array, and an unknown edition gets a one-element array holding an
        /// empty string rather than an empty array.
        /// </summary>
        public  static string [] version
        {
            get {
                string[] version = newversion.Split(',');            
                switch(producename)
                {
                    case "A8":
                        return version;   
                    case "V3":
                        return version;
                    case "V1":
                        return version;
                }
                return new string[] { "" };
            }
        }

        public static string proTitle
        {
            get
            {
                return "管家婆 D9 升级向导";
            }
        }

        /// <summary>
        /// Plain static storage with no validation; these stay at their defaults until a setter is
        /// called.
        /// </summary>
        private static string serviceurl;

        public static string ServiceUrl
        {
            get { return InitProduceInfo.serviceurl; }
            set { InitProduceInfo.serviceurl = value; }
        }

        /// <summary>
        /// 判断是否是远程
        /// </summary>
        public static bool IsTelnet
        {

            // True when the process runs inside a Remote Desktop session.
            get { return SystemInformation.TerminalServerSession; }
        }

        private static string programpath;
        
        public static string ProgramPath
        {
            get { return InitProduceInfo.programpath; }
            set { InitProduceInfo.programpath = value; }
        }


        private static bool skipverification;

        public static bool isskipverification
        {
            get { return InitProduceInfo.skipverification; }
            set { InitProduceInfo.skipverification = value; }
        }

        public static string ProInfo
        {
            get
            {
                switch (producename)
                {
                    case "A8":
                        return "2";
                    case "V3":
                        return "1";
                    case "V1":
                        return "4";
                }
                return "";
            }
        }


        public static bool CheckSqlServerVersion(string str)
        {
            System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(str + ";database=master");
            try
            {
                con.Open();
                System.Data.SqlClient.SqlCommand com = new System.Data.SqlClient.SqlCommand("select @@VERSION", con);
                System.Data.SqlClient.SqlDataReader r = com.ExecuteReader();
                r.Read();
                string version = r.GetString(0);
                version = version.Substring(21, 4);

                if (int.Parse(version) < 2008)
                {
                    r.Close();
                    return false;
                }

                r.Close();
                con.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Changed only after a successful check in GetConnerctionStr, so a failed call keeps the
        /// previous values.
        /// </summary>
        public static string connectionStr = "";
        public static string server = "";
        public static string uid = "";
        public static string pwd = "";

        private const string _DataBaseFile = "Script\\DataBase.dat";

        /// <summary>
        /// Returns a SqlClient string of the form server=...;uid=...;pwd=..., or an empty string
        /// when the file is missing, the server is older than 2008 or connecting fails.
        /// </summary>
        public static string GetConnerctionStr()
        {
            string file = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _DataBaseFile);
            if (System.IO.File.Exists(file))
            {
                byte[] bFile;
                using (var s = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    bFile = new byte[s.Length];
                    s.Read(bFile, 0, bFile.Length);
                }
                // i is the index of the first carriage return (byte 13), or the file length when
                // there is none, so only the first line is decoded.
                int i = bFile.Length;
                for (int k = 0; k < bFile.Length; k++)
                {
                    if (bFile[k] == 13)
                    {
                        i = k;
                        break;
                    }
                }

                for (int sck = 0; sck < i; sck++)
                {
                    // XOR with 128 flips the top bit of each byte in that first line to recover
                    // the text.
                    bFile[sck] = ((byte)(bFile[sck] ^ 128));
                }

                string Connum = System.Text.Encoding.Default.GetString(bFile, 0, i);

                string[] mConnum = null;

                string tmp = Connum.Replace("Provider=SQLOLEDB.1;","");
                // Splitting on both ';' and '=' leaves keys and values alternating:
                // "Password=x;User ID=sa;Data Source=srv" becomes Password, x, User ID, sa, Data
                // Source, srv, so each value sits at j + 1.
                mConnum = tmp.Split(';', '=');

                string spwd = string.Empty;
                string sdata = string.Empty;
                string puid = string.Empty;
                // Keys match without regard to case, only the password key is also trimmed, and a
                // repeated key keeps its last value.
                for (int j = 0; j < mConnum.Length; j++)
                {
                    if (mConnum[j].ToLower().Trim() == "password")
                        spwd = mConnum[j + 1];
                    if (mConnum[j].ToLower() == "user id")
                        puid = mConnum[j + 1];
                    if (mConnum[j].ToLower() == "data source")
                        sdata = mConnum[j + 1];
                }

                try
                {
                    string str = "server=" + sdata + ";uid=" + puid + ";pwd=" + spwd;
                    System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(str + ";database=master");
                    if (!CheckSqlServerVersion(str))
                        return "";

                    server = sdata;
                    connectionStr = str;
                    uid = puid;
                    pwd = spwd;

                    return str;
                }
                catch
                {
                    return "";
                }
            }

            return "";
        }
    }
}
