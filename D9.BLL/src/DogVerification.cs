/*
 * Keeps process-wide license state in static fields: the registration result read from Data.ld9 in
 * the application folder, per-account check times, tips and server data, and a lazily built
 * request model carrying this server's hardware details. GetLocaltionDog loads or reloads DogData
 * from the file; GetUserCount, VerifyOnline and Get read DogData, as does IsExpiration once an
 * account has a recorded time, so they depend on it being loaded first. VerifyOnline posts the
 * shared model over SOAP to D9Settings.ApiUrl, rewrites the file when the reply differs, and
 * records the check time that IsExpiration measures. Messages go to MainMessage or AccountTip and
 * come back through GetMessageTip.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.ServiceModel;
using D9.Common;
using D9.BLL.DogService;
using D9.DogHelper;
using D9.DogHelper.RequestEntity;
using D9.DogHelper.ResultEntity;
using D9.Interface.Model;

namespace D9.BLL
{
    #region 狗认证方式的实体类
    /// <summary>
    /// Per-account server data, stored and read by name through SetAccountServerData and
    /// GetAccountServerData.
    /// </summary>
    [System.Serializable]
    /// <summary>
    /// 账套服务器信息
    /// </summary>
    public class ZtInfo_Server
    {
        public int MaxUser
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 系统硬件信息
    /// </summary>
    internal class HardWareModel
    {
        /// <summary>
        /// HardWareInfo fills every field as text, and MData copies them into the request sent to
        /// the service.
        /// </summary>
        public string CPU
        {
            get;
            set;
        }

        public string MBoardSerial
        {
            get;
            set;
        }

        public string MotherBoard
        {
            get;
            set;
        }

        public string Memory
        {
            get;
            set;
        }

        public string ServerName
        {
            get;
            set;
        }

        public string ServerIP
        {
            get;
            set;
        }

        public string MAC
        {
            get;
            set;
        }
    }
    #endregion

    /// <summary>
    /// 狗认证保护层
    /// </summary>
    [Obsolete("V5.0.0版本之后，只支持代理版本，所以狗相关的类已作废", false)]
    public class DogVerification
    {
        /// <summary>
        /// Both values go into every request built here: the shared MData model and the
        /// operator-check request.
        /// </summary>
        internal const int ApiID = 1000, ApiVer = 1300;//系统ID:用于区分不同系统，用于区分同域名下多个系统的验证

        internal static bool DogTryOut = true;
        /// <summary>
        /// 归属地授权卡
        /// </summary>
        public static RegistResultModel DogData = null;
        /// <summary>
        /// Lock for the one-time creation of mdata in MData.
        /// </summary>
        private static readonly object objMD = new object();
        /// <summary>
        /// Built once per process; VerifyOnline and Get overwrite its registration and account
        /// fields on each call, so all callers share one instance.
        /// </summary>
        private static RegistDataModel mdata = null;
        /// <summary>
        /// 注册文件的最后写入时间
        /// </summary>
        public static DateTime LastWriteTime = DateTime.MinValue;
        /// <summary>
        /// 账套最后日期
        /// </summary>
        public static Hashtable AccountHash = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// 账套服务器提示信息
        /// </summary>
        public static Hashtable AccountServer = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// 账套超时的提示信息
        /// </summary>
        public static Hashtable AccountTip = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// 主线程抛出的错误提示
        /// </summary>
        public static string MainMessage = "";
        /// <summary>
        /// 注册文件
        /// </summary>
        public static readonly string liseceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data.ld9");
        /// <summary>
        /// Lock taken around reading the file in GetLocaltionDog and writing it in VerifyOnline.
        /// </summary>
        private static readonly object linseceFileObj = new object();

        #region 账套服务器方法
        /// <summary>
        /// 记录账套服务器信息
        /// </summary>
        /// <param name="ztName">账套名称</param>
        /// <param name="data">账套服务器信息</param>
        public static void SetAccountServerData(string ztName, ZtInfo_Server data)
        {
            // An existing entry is replaced and a new name is added, so each account name holds at
            // most one entry.
            if (AccountServer.ContainsKey(ztName))
            {
                AccountServer[ztName] = data;
            }
            else
            {
                AccountServer.Add(ztName, data);
            }
        }
        /// <summary>
        /// 获取账套服务器信息
        /// </summary>
        /// <param name="ztName">账套名称</param>
        public static ZtInfo_Server GetAccountServerData(string ztName)
        {
            // Returns null for an unknown name or a stored value of another type.
            if (AccountServer.ContainsKey(ztName))
            {
                return AccountServer[ztName] as ZtInfo_Server;
            }
            return null;
        }

        public static string GetMessageTip(string ztName)
        {
            // A nonempty MainMessage overrides every per-account tip; with neither the result is
            // an empty string.
            if (!string.IsNullOrWhiteSpace(MainMessage))
            {
                return MainMessage;
            }
            string sa = string.Empty;
            if (AccountTip.ContainsKey(ztName))
                sa = AccountTip[ztName].ToString();

            if (!string.IsNullOrWhiteSpace(sa))
                return sa;

            return string.Empty;
        }
        #endregion
        /// <summary>
        /// GetLocaltionDog compares this time with LastWriteTime to detect a replaced file.
        /// </summary>
        internal System.DateTime GetLastWriteTime()
        {
            return File.GetLastWriteTime(liseceFile);
        }

        #region 许可文件用户试用版验证
        /// <summary>
        /// 检测注册文件是否仍处在未注册的状态
        /// </summary>
        internal bool CheckLiseceTryOut()
        {
            // Only the file's existence is checked, not its content; when absent, the trial notice
            // goes into MainMessage, where GetMessageTip returns it for every account.
            if (File.Exists(liseceFile))
            {
                return false;
            }
            MainMessage = "当前软件为试用版，为了不影响正常使用，请尽快联系厂家注册！\r\n\r\n联系电话：000-00000000\r\n\r\n 官方网址：http://www.vendor.example/";
            return true;
        }
        #endregion

        #region 获取注册文件的授权卡
        /// <summary>
        /// 从许可文件中加载授权卡
        /// </summary>
        internal bool GetLocaltionDog(IResultData data)
        {
            var ctime = GetLastWriteTime();
            bool upgd = false;
            // LastWriteTime advances before the reload, so if reading then fails, later calls
            // retry only while DogData is still null.
            if (LastWriteTime < ctime)
            {
                LastWriteTime = ctime;
                upgd = true;
            }
            // Reloads on the first call or when the file is newer than the recorded time;
            // otherwise the cached DogData is kept.
            if (DogData == null || upgd)
            {
                lock (linseceFileObj)
                {
                    // On failure GetD9Data has already written the error into data.
                    if (!GetD9Data(data))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file and deserializes it as a RegistResultModel into DogData; any
        /// exception, such as a missing file or bad content, leaves DogData unchanged and puts a
        /// reread message on data.
        /// </summary>
        private static bool GetD9Data(IResultData data)
        {
            try
            {
                //文件读取
                using (FileStream fs = new FileStream(liseceFile, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, (int)fs.Length);
                    if (buffer == null)
                    {
                        data.IsSuccess = false;
                        data.CustomData = "注册文件信息损坏，请重新注册！";
                        return false;
                    }
                    DogData = D9DogUtils.JsonDeserialize<RegistResultModel>(buffer);
                }
            }
            catch
            {
                data.IsSuccess = false;
                data.CustomData = "注册信息读取失败，请重试。多次失败请重新注册！";
                return false;
            }
            return true;
        }
        #endregion

        #region 系统超时检查
        /// <summary>
        /// 检查缓存数据是否超时
        /// </summary>
        /// <param name="acc">账套</param>
        internal bool IsExpiration(IResultData data, DogAccount acc)
        {
            // Returns false only when the account has a recorded check time and that time plus
            // DogData.IntervalTime hours is not yet past. Example: checked at 09:00 with an
            // interval of 2, no expiry until 11:00.
            if (AccountHash.ContainsKey(acc.AccountName))
            {
                if (Convert.ToDateTime(AccountHash[acc.AccountName]).AddHours(DogData.IntervalTime) >= DateTime.Now)
                {
                    //检查成功：未超时
                    return false;
                }
            }
            //检查不成功：时间超时或者账套的记录不存在。
            return true;
        }

        #region 缓存检查
        /// <summary>
        /// 记录记录超时时间
        /// </summary>
        /// <param name="acc">账套</param>
        private void SetAccountHashKey(DogAccount acc)
        {
            // Stores now as the account's last successful online check, the start of
            // IsExpiration's interval.
            if (AccountHash.ContainsKey(acc.AccountName))
            {
                AccountHash[acc.AccountName] = DateTime.Now;
            }
            else
            {
                AccountHash.Add(acc.AccountName, DateTime.Now);
            }
        }

        /// <summary>
        /// 记录账套超时信息
        /// </summary>
        /// <param name="acc">账套</param>
        /// <param name="msg">提示信息</param>
        private void SetAccountTip(DogAccount acc, string msg)
        {
            // The indexer adds or replaces the entry in one step.
            AccountTip[acc.AccountName] = msg;
        }

        /// <summary>
        /// 移除账套超时信息
        /// </summary>
        /// <param name="acc">账套</param>
        internal void RemoveAccountTip(DogAccount acc)
        {
            // Unknown accounts leave the table unchanged.
            if (AccountTip.ContainsKey(acc.AccountName))
            {
                AccountTip.Remove(acc.AccountName);
            }
        }
        #endregion

        #endregion

        #region 狗服务器验证
        /// <summary>
        /// 上洛请求数据的公共字段
        /// </summary>
        internal static RegistDataModel MData
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once built; the inner one
                // stops two threads that both saw null from building it twice.
                if (mdata == null)
                {
                    lock (objMD)
                    {
                        if (mdata == null)
                        {
                            // Hardware is queried only on this first build, so later changes are
                            // not picked up while the process runs.
                            HardWareModel hardWare = HardWareInfo;//当前服务器硬件信息
                            mdata = new RegistDataModel
                            {
                                ApiID = ApiID,
                                ApiVer = ApiVer,
                                //硬件信息
                                CPU = HardWareInfo.CPU,
                                MBoardSerial = hardWare.MBoardSerial,
                                MotherBoard = hardWare.MotherBoard,
                                Memory = hardWare.Memory,
                                ServerName = hardWare.ServerName,
                                ServerIP = hardWare.ServerIP,
                                MAC = hardWare.MAC,
                                Version = D9Version.InternalVersion,
                            };
                        }
                    }
                }
                return mdata;
            }
        }




        /// <summary>
        /// 获取系统的配置参数
        /// </summary>
        /// <returns></returns>
        internal System.ServiceModel.Channels.Binding GetBasicHttpBinding()
        {
            // Each client gets a new binding without transport security; opening and closing may
            // take ten minutes, a reply one minute, sending ten seconds.
            BasicHttpBinding result = new BasicHttpBinding(BasicHttpSecurityMode.None);
            result.MaxReceivedMessageSize = 65535000;//最大字节大小：65535000=65.535M
            result.CloseTimeout = new TimeSpan(0, 10, 0);
            result.OpenTimeout = new TimeSpan(0, 10, 0);
            result.ReceiveTimeout = new TimeSpan(0, 1, 0);
            result.SendTimeout = new TimeSpan(0, 0, 10);
            return result;
        }

        #region 在线验证
        /// <summary>
        /// 账套服务器授权用户数
        /// </summary>
        /// <param name="ztName">账套名称</param>
        /// <param name="isLogin">当前账套是否已经登录</param>
        /// <returns></returns>
        internal int GetUserCount(string ztName, bool isLogin)
        {
            // The server's MaxUser replaces this default only when it answers with Flag 1; any
            // exception aborts the client and keeps the default. Example: isLogin true with the
            // service unreachable returns DogData.UserCount; isLogin false returns 0.
            int maxUser = isLogin ? DogData.UserCount : 0;//默认取狗上的用户数
            RegistResultModel RData = DogData;
            //账套
            OperatorCheck_Request request = new OperatorCheck_Request
            {
                ApiID = ApiID,
                ApiVer = ApiVer,
                PKID = RData.PKID,
                VerifyCode = RData.VerifyCode,
                RegistCode = RData.RegistCode,
                AccountName = ztName
            };

            ApiSoapClient client = new ApiSoapClient(GetBasicHttpBinding(), new EndpointAddress(D9Settings.ApiUrl));
            try
            {
                //返回JSon：
                OperatorCheck_Result result = D9DogUtils.JsonDeserialize<OperatorCheck_Result>(client.CheckOperator(D9DogUtils.DataToByte(request)));
                if (result.Flag == 1)
                {
                    maxUser = result.MaxUser;
                }
                client.Close();
            }
            catch
            {
                client.Abort();
            }
            return maxUser;
        }


        /// <summary>
        /// 在线验证
        /// </summary>
        /// <param name="data">返回结果</param>
        /// <param name="acc">账套</param>
        internal bool VerifyOnline(IResultData data, DogAccount acc)
        {
            //网络版的验证
            bool val = true;

            // Registration fields come from DogData and account fields from acc; both are written
            // into the shared MData before it is serialized.
            var RData = DogData;
            //注册数据的赋值
            MData.PKID = RData.PKID;
            MData.VerifyCode = RData.VerifyCode;
            MData.RegistCode = RData.RegistCode;
            MData.MachineCode = RData.MachineCode;
            MData.UserCount = RData.UserCount;
            MData.SignID = RData.SignID;
            //账套数据
            MData.AccountCode = acc.AccountCode;
            MData.AccountName = acc.AccountName;
            MData.AccountSecret = acc.AccountSecret;
            MData.DBName = acc.DBName;
            MData.AccountUser = acc.UserCount;




            ApiSoapClient client = new ApiSoapClient(GetBasicHttpBinding(), new EndpointAddress(D9Settings.ApiUrl));
            try
            {
                //返回JSon：
                byte[] result = client.Validation(D9DogUtils.DataToByte<RegistDataModel>(MData));
                RegistResultModel json = D9DogUtils.JsonDeserialize<RegistResultModel>(result);
                // Flags -1, -3 and 1 count as passed; any other flag denies the account.
                if (json.Flag == -1 || json.Flag == -3 || json.Flag == 1)
                {
                    //验证正常的情况
                    if (!CompareValue(json, DogData))
                    {
                        // Reached only when the reply serializes differently from the cached
                        // DogData; the cache is replaced and the file rewritten with the raw reply
                        // bytes.
                        DogData = json;
                        //存储授权卡信息
                        lock (linseceFileObj)
                        {
                            WriteDogInfo(result);
                        }
                    }

                    //验证通过，记录超时时间
                    SetAccountHashKey(acc);
                    //标记记录提示信息
                    if (json.Flag == -1)
                    {
                        // Flag -1 puts the server message into MainMessage, so GetMessageTip shows
                        // it for every account.
                        MainMessage = json.ErrMsg;
                    }
                    else
                    {
                        // Flags -3 and 1 keep the message for this account only.
                        SetAccountTip(acc, json.ErrMsg);
                    }

                    val = true;//验证通过
                }
                else//验证出错
                {
                    // A denial clears MainMessage; flag -2 passes the server's own message to the
                    // caller, other flags a fixed one.
                    MainMessage = "";
                    switch (json.Flag)
                    {
                        case -2:
                            data.CustomData = json.ErrMsg; break;//非法的授权信息，签名不正确！
                        default:
                            data.CustomData = "非法的注册信息，禁止登录！"; break;
                    }
                    data.IsSuccess = false;
                    val = false;
                }
                client.Close();
                return val;
            }
            catch (Exception ex)//验证异常
            {
                // A failed call still returns true, but no check time is recorded, so IsExpiration
                // keeps reporting expiry and the next call tries online again.
                MainMessage = "";
                data.CustomData = ex.Message;
                client.Abort();
                return true;//允许本机访问。
            }
        }

        /// <summary>
        /// 将返回的数据保存到授权文件文件（不覆盖联系地址）
        /// </summary>
        /// <param name="buffer"></param>
        private void WriteDogInfo(Byte[] buffer)
        {
            // FileMode.Create replaces existing content; on failure the stream is closed and the
            // error logged without rethrow, so DogData in memory may differ from the file.
            FileStream fs = null;
            try
            {
                //文件写入
                fs = new FileStream(liseceFile, FileMode.Create, FileAccess.Write);
                fs.Write(buffer, 0, buffer.Length);
                fs.Flush();
                fs.Close();
            }
            catch (Exception ex)
            {
                //关闭流操作
                if (fs != null) { fs.Close(); }
                //异常写入日志
                Galbenia.Logging.Log.ErrorFormat("方法WriteDogInfo()异常！详情如下：{0}", ex.Message);
            }
        }
        #endregion

        #region 其他方法
        /// <summary>
        /// 比较两个Json对象是否相同
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        private static bool CompareValue<T>(T t1, T t2)
        {
            // Both objects are serialized to JSON text by the same serializer and compared as
            // strings.
            string temp1 = "";
            string temp2 = "";
            //加载Json格式化   
            System.Runtime.Serialization.Json.DataContractJsonSerializer json = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                //将对象-转换为 字符类型
                json.WriteObject(ms, t1);
                temp1 = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                // Clears the stream between writes; without it the second string would begin with
                // the first object's JSON.
                ms.SetLength(0);
                //将对象-转换为 字符类型
                json.WriteObject(ms, t2);
                temp2 = System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
            return temp1.Equals(temp2);
        }
        /// <summary>
        /// 获取当前服务器的硬件信息
        /// </summary>
        /// <returns></returns>
        private static HardWareModel HardWareInfo
        {
            get
            {
                // Each access queries the hardware again; the memory value gets a "G" suffix.
                HardWareModel hardWare = new HardWareModel
                {
                    CPU = HardWare.getProcessor(),
                    MBoardSerial = HardWare.GetBaseBoardSerialNumber(),
                    MotherBoard = HardWare.getBaseBoard(),
                    Memory = HardWare.GetTotalPhysicalMemory().ToString() + "G",
                    ServerName = HardWare.GetComputerName(),
                    ServerIP = HardWare.GetIPAddress(),
                    MAC = HardWare.GetMacAddress()
                };
                return hardWare;
            }
        }
        #endregion

        /// <summary>
        /// 获取授权卡的数据
        /// </summary>
        /// <returns></returns>
        internal AuthorInfo Get()
        {
            // Fills MData's registration fields from DogData, so this call also changes the shared
            // request model.
            AuthorInfo result = new AuthorInfo();
            ApiSoapClient client = new ApiSoapClient(GetBasicHttpBinding(), new EndpointAddress(D9Settings.ApiUrl));//获取授权信息
            try
            {
                RegistDataModel request = MData;
                RegistResultModel RData = DogData;
                request.PKID = RData.PKID;
                request.VerifyCode = RData.VerifyCode;
                request.RegistCode = RData.RegistCode;
                request.MachineCode = RData.MachineCode;
                request.UserCount = RData.UserCount;
                request.SignID = RData.SignID;
                //请求的数据转成Json格式
                result = D9DogUtils.JsonDeserialize<AuthorInfo>(client.Get(D9DogUtils.DataToByte<RegistDataModel>(request)));
                client.Close();
            }
            catch
            {
                // Any failure, including a null DogData, returns an empty AuthorInfo.
                result = new AuthorInfo();
                client.Close();
            }
            return result;
        }
        #endregion

    }
}
