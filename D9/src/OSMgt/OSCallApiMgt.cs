/*
 * Calls an API handler with a parameter object and, when the result's process code is not success,
 * writes an error log whose detail depends on the LogLevel app setting. Successful results are
 * returned at once. A blank or unparsable setting returns the failure without logging. The private
 * log builders fill one shared StringBuilder, each level calling the one below: low adds the error
 * message, middle also adds the serialized parameter, and high yields the same text as middle. One
 * static serializer is shared by all calls for a given T.
 */
using System;
using System.Text;
using MyGJP.SDK;
using D9.Model;
using Galbenia.Configuration;
using Galbenia.Web.Ajax;
using D9.DAL;

namespace D9.OSMgt
{
    /// <summary>
    /// 电商Api的相关处理类
    /// </summary>
    /// <typeparam name="T">接口输入参数的实体类型</typeparam>
    public class OSCallApiMgt<T>
    {
        #region Field&Property

        /// <summary>
        /// JavaScript序列化对象
        /// </summary>
        static JavaScriptSerializer m_Serializer = JavaScriptSerializer.CreateInstance();

        #endregion

        #region method

        /// <summary>
        /// 调用Api处理函数
        /// </summary>
        /// <param name="apiParam">Api接口参数值对象</param>
        /// <param name="apiHandle">Api接口处理函数</param>
        /// <returns></returns>
        public static MyGJP.SDK.ApiResult OSCallApi(T apiParam, MyGJP.SDK.InterfaceHandle.BaseCallAPI<T> apiHandle)
        {
            MyGJP.SDK.ApiResult result = apiHandle.CallApi(apiParam);
            if (result.P_Code == MyGJP.SDK.ProcessCode.成功)
            {
                return result;
            }
            // The setting is read only after a failure, so a change to it affects the next failed
            // call without touching the success path.
            string levelValue = AppSettings.GetString("LogLevel");
            LogLevel level = LogLevel.记录异常;
            // TryParse overwrites the initial level, so the default only stands in for the
            // declaration; a failed parse returns before the switch reads it.
            if (string.IsNullOrWhiteSpace(levelValue)
                || Enum.TryParse<LogLevel>(levelValue, out level) == false)
            {
                return result;
            }
            StringBuilder logStr = new StringBuilder();
            switch (level)
            {
                case LogLevel.记录低:
                    LogLow(apiParam, result, ref logStr);
                    break;
                case LogLevel.记录中:
                    LogMiddle(apiParam, result, ref logStr);
                    break;
                case LogLevel.记录高:
                    LogHigh(apiParam, result, ref logStr);
                    break;
                // Any other value, including 记录异常, appends nothing, so the length check below
                // skips logging.
                default:
                    break;
            }
            if (logStr.Length > 0)
            {
                Galbenia.Logging.Log.Error(logStr.ToString());
            }
            return result;
        }

        /// <summary>
        /// 记录日志的等级-低
        /// </summary>
        /// <param name="apiParam">apiParam</param>
        /// <param name="result">result</param>
        /// <param name="logStr">logStr</param>
        private static void LogLow(T apiParam, MyGJP.SDK.ApiResult result, ref StringBuilder logStr)
        {
            logStr.AppendFormat("\r\nApi异常：{0}", result.ErrorMsg);
        }

        /// <summary>
        /// 记录日志的等级-中
        /// </summary>
        /// <param name="apiParam">apiParam</param>
        /// <param name="result">result</param>
        /// <param name="logStr">logStr</param>
        private static void LogMiddle(T apiParam, MyGJP.SDK.ApiResult result, ref StringBuilder logStr)
        {
            LogLow(apiParam, result, ref logStr);
            // Serializes the whole parameter object, so the text grows with the size of T's data.
            logStr.AppendFormat("\r\nApi参数：{0}", m_Serializer.Serialize(apiParam));
        }

        /// <summary>
        /// 记录日志的等级-高
        /// </summary>
        /// <param name="apiParam">apiParam</param>
        /// <param name="result">result</param>
        /// <param name="logStr">logStr</param>
        private static void LogHigh(T apiParam, MyGJP.SDK.ApiResult result, ref StringBuilder logStr)
        {
            // Adds nothing beyond LogMiddle, so high and middle produce identical log text.
            LogMiddle(apiParam, result, ref logStr);
        }

        #endregion
    }
}
