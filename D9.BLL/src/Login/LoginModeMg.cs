/*
 * Holds login-page settings in static fields that are reloaded lazily from LoginMode.cfg in the
 * Program folder beside the application's base directory. Each property getter first asks
 * CheckIsUpdate whether the file is missing or newer than the last load. If so, it calls ReadCfg,
 * which XORs every byte with 0x80, deserializes the result with BinaryFormatter and copies the
 * recognised keys into the fields. The class is marked obsolete with the error flag set, so any
 * reference to it fails to compile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galbenia.Web.Script;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;

namespace D9.BLL.Login
{
    [Obsolete("5.0版本之后，代理版本将不在区分登录模式，只保留输入账套模式",true)]
    public class LoginModeMg
    {
        /// <summary>
        /// These initial values double as the defaults restored when the file is missing or empty:
        /// login mode 1, every switch off and no help URL.
        /// </summary>
        static int m_LoginMode = 1;
        static bool m_ModifyFirstPwd = false;
        /// <summary>
        /// This is the file's write time at the last applied load. Null means nothing has been
        /// applied yet, which forces a reload on the next access.
        /// </summary>
        static DateTime? m_ModifyTime = null;
        static bool m_SecurityCode = false;
        static bool m_HeleCenter = false;
        static string m_HelpUrl = string.Empty;

        public static int LoginMode
        {
            get
            {
                if (CheckIsUpdate())
                {
                    ReadCfg();
                }
                return LoginModeMg.m_LoginMode;
            }
        }

        public static bool ModifyFirstPwd
        {
            get
            {
                if (CheckIsUpdate())
                {
                    ReadCfg();
                }
                return LoginModeMg.m_ModifyFirstPwd;
            }
        }

        public static bool SecurityCode
        {
            get
            {
                if (CheckIsUpdate())
                {
                    ReadCfg();
                }
                return LoginModeMg.m_SecurityCode;
            }
        }

        public static bool HelpCenter 
        {
            get
            {
                if (CheckIsUpdate())
                {
                    ReadCfg();
                }
                return LoginModeMg.m_HeleCenter;
            }
        }

        public static string HelpUrl
        {
            get
            {
                if (CheckIsUpdate())
                {
                    ReadCfg();
                }
                return LoginModeMg.m_HelpUrl;
            }
        }

        /// <summary>
        /// 检查是否需要重新读取配置文件
        /// </summary>
        /// <returns></returns>
        static bool CheckIsUpdate()
        {
            bool result = false;
            string cfgFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\Program\LoginMode.cfg");
            if (File.Exists(cfgFilePath))
            {
                FileInfo fi = new FileInfo(cfgFilePath);
                // A reload is needed when nothing has been applied yet or when the file was
                // written after the recorded time.
                if (m_ModifyTime == null || fi.LastWriteTime > m_ModifyTime)
                {
                    result = true;
                }
            }
            else
            {
                // With no file this returns true every time, so each property access calls
                // ReadCfg, which resets the defaults again.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        static void ReadCfg()
        {
            object cfgObj = null;
            string cfgFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\Program\LoginMode.cfg");
            if (File.Exists(cfgFilePath))
            {
                using (var addfs = new FileStream(cfgFilePath, FileMode.Open, FileAccess.Read))
                {
                    // An empty file resets the defaults but leaves m_ModifyTime as it was.
                    if (addfs.Length > 0)
                    {
                        byte[] data = new byte[addfs.Length];
                        addfs.Read(data, 0, (int)addfs.Length);
                        for (int i = 0; i < data.Length; i++)
                        {
                            byte b = data[i];
                            // XOR with 0x80 flips only the top bit, so 0x41 becomes 0xC1, and
                            // applying it twice gives back the original byte.
                            data[i] = (byte)(b ^ 0x80);
                        }
                        cfgObj = ConvertToObj(data);
                    }
                    else
                    {
                        LoginModeMg.m_LoginMode = 1;
                        LoginModeMg.m_ModifyFirstPwd = false;
                        LoginModeMg.m_SecurityCode = false;
                        LoginModeMg.m_HeleCenter = false;
                        LoginModeMg.m_HelpUrl = string.Empty;
                    }
                }
            }
            else
            {
                LoginModeMg.m_LoginMode = 1;
                LoginModeMg.m_ModifyFirstPwd = false;
                // Clearing the time here means a file that appears later is loaded on the next
                // access.
                LoginModeMg.m_ModifyTime = null;
                LoginModeMg.m_SecurityCode = false;
                LoginModeMg.m_HeleCenter = false;
                LoginModeMg.m_HelpUrl = string.Empty;
            }
            // Only a deserialized IDictionary<string, object> is applied. Any other object leaves
            // the fields and m_ModifyTime unchanged, so the next access reads the file again.
            if (cfgObj != null && cfgObj is IDictionary<string, object>)
            {
                foreach (KeyValuePair<string, object> item in cfgObj as IDictionary<string, object>)
                {
                    // Unlisted keys are ignored. A field whose key is absent from the file keeps
                    // its current value instead of going back to the default.
                    switch (item.Key)
                    {
                        case "LoginMode":
                            LoginModeMg.m_LoginMode = Convert.ToInt32(item.Value);
                            break;
                        case "ModifyFirstPwd":
                            LoginModeMg.m_ModifyFirstPwd = Convert.ToBoolean(item.Value);
                            break;
                        case "SecurityCode":
                            LoginModeMg.m_SecurityCode = Convert.ToBoolean(item.Value);
                            break;
                        case "HelpCenter":
                            LoginModeMg.m_HeleCenter = Convert.ToBoolean(item.Value);
                            break;
                        case "HelpUrl":
                            LoginModeMg.m_HelpUrl = Convert.ToString(item.Value);
                            break;
                        default:
                            break;
                    }
                }
                // The write time is recorded only after the values are applied, so CheckIsUpdate
                // reports no change until the file is written again.
                LoginModeMg.m_ModifyTime = new FileInfo(cfgFilePath).LastWriteTime;
            }
        }

        /// <summary>
        /// 转换对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        static object ConvertToObj(byte[] data)
        {
            // Null or empty input gives null, which ReadCfg treats as nothing to apply.
            if (data == null || data.Length == 0)
                return null;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryFormatter fmt = new BinaryFormatter();
                return fmt.Deserialize(ms);
            }
        }
    }
}
