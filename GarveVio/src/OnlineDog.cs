/*
 * Online dongle verification. Each method builds a request dictionary, sends it through
 * OnlineDogServer.Request under an action name (activate, update, unbind, verify or sync) and
 * reads DogErrorCode, where 0 is success. Activate and unbind touch the system database through
 * dataBaseOper only on 0. Update and sync always hand the whole answer to updateFreshCacheDogData
 * and use its result. Failures of activate and sync are appended to WebDog.logString.
 * syncOnlineCheck sets the WebDog connection and database fields first, so they hold the latest
 * databases even when no dongle is bound.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using LicenceServer;

namespace GarveVio
{
    /// <summary>
    /// 网络加密锁的在线验证：激活、更新、解绑、查询和定时同步，向加密锁服务器请求后
    /// 按服务器的回答(DogErrorCode，0为通过，其余为WebDogMsg)更新系统库中的加密锁信息。
    /// </summary>
    public static class GarveVio
    {
        /// <summary>
        /// 验证日期：towsd 是由加密锁加密的服务器验证日期，由加密锁解出；
        /// 加密锁拒绝时为空串。
        /// </summary>
        public static string getVerificaDate(string towsd)
        {
            // With an empty key only the separator byte precedes the data. A refused, malformed or
            // null towsd gives an empty string.
            return AppUtils.posOmDecrypt(towsd, string.Empty);
        }

        /// <summary>
        /// 激活加密锁：服务器通过后把加密锁信息写入系统库，返回服务器的 DogErrorCode
        /// </summary>
        public static int activateDogInformation(string ywDbName, string productName, string sysdataDbConStr, IHashObject data, string wsd)
        {
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add("dogNumber", data.GetValue<string>("dognumber", ""));
            request.Add("registerCode", data.GetValue<string>("registerCode", ""));
            request.Add("version", productName);
            // The machine fingerprint is sent as uuid; it changes when the machine name or the set
            // of network adapters changes.
            request.Add("uuid", AppUtils.GetHardWareInfoHash());
            request.Add("wsd", wsd);
            Dictionary<string, object> dogData = OnlineDogServer.Request("activate", request);
            // An answer without a DogErrorCode entry makes the dictionary lookup throw
            // KeyNotFoundException.
            int code = Convert.ToInt32(dogData["DogErrorCode"]);
            if (code == 0)
            {
                // updateCacheInfo receives dogData by ref and can set a different DogErrorCode, so
                // the code is read again and that value is returned.
                dataBaseOper.updateCacheInfo(ref dogData, data, sysdataDbConStr, productName, ywDbName);
                code = Convert.ToInt32(dogData["DogErrorCode"]);
            }
            else
            {
                // Only rejected activations are logged. Each entry starts with ※, so one string
                // can hold several entries.
                WebDog.logString += "※" + string.Format("激活加密锁dogNo:{0},返回:{1}/{2}", request["dogNumber"], code, AppUtils.getCurrentTime());
            }
            return code;
        }

        /// <summary>
        /// 按系统库中的加密锁号和注册码向服务器更新加密锁信息，返回 updateFreshCacheDogData 的结果
        /// </summary>
        public static int updateDog(string dogNumber, string sysdataDbConStr, string productName, string wsd, string ywDbName)
        {
            Dictionary<string, object> request = dataBaseOper.updateSyncParams(sysdataDbConStr, productName, dogNumber);
            // An empty parameter set is reported as WEB_DOG_NOTFOUND without contacting the
            // server.
            if (request.Count == 0)
            {
                return (int)WebDogMsg.WEB_DOG_NOTFOUND;
            }
            request.Add("wsd", wsd);
            return dataBaseOper.updateFreshCacheDogData(sysdataDbConStr, productName, OnlineDogServer.Request("update", request), ywDbName);
        }

        /// <summary>
        /// 解除加密锁与本机的绑定，服务器通过后清除系统库中该账套的加密锁信息；返回 DogErrorCode
        /// </summary>
        public static string unbundlingUuid(string dogNumber, string registerCode, int flag, string sysdataDbConStr, string wsd, string productName, string ywDbName)
        {
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add("dogNumber", dogNumber);
            request.Add("registerCode", registerCode);
            request.Add("uuid", AppUtils.GetHardWareInfoHash());
            request.Add("flag", flag);
            request.Add("version", productName);
            request.Add("wsd", wsd);
            // The local record is cleared only when the code is 0, and the code is returned as
            // text, for example "0".
            int code = Convert.ToInt32(OnlineDogServer.Request("unbind", request)["DogErrorCode"]);
            if (code == 0)
            {
                dataBaseOper.clearDog(dogNumber, productName, sysdataDbConStr, ywDbName);
            }
            return code.ToString();
        }

        /// <summary>
        /// 查询加密锁状态，返回服务器的回答(RegisterStatus 等)
        /// </summary>
        public static object getVerificaDogInfo(Dictionary<string, object> param, string wsd)
        {
            // The caller's dictionary is copied, so adding wsd leaves it unchanged, and an
            // existing wsd entry is overwritten instead of raising a duplicate-key error.
            Dictionary<string, object> request = new Dictionary<string, object>(param);
            request["wsd"] = wsd;
            return OnlineDogServer.Request("verify", request);
        }

        /// <summary>
        /// 定时同步：记下本次验证的系统库与账套库，账套已绑定加密锁时向服务器同步，
        /// 按回答更新系统库(加密锁已不可用时清除)；writeDogLog 为"1"时把验证日志写回系统库。
        /// </summary>
        public static void syncOnlineCheck(string productName, string sysdataDbConStr, string currentDbConStr, string writeDogLog, string wsd, int flag)
        {
            // These fields are process-wide statics set before the bound-dongle check, so they
            // reflect the latest call even when it returns early, and concurrent calls overwrite
            // each other.
            WebDog.descSysdataDbStr = sysdataDbConStr;
            WebDog.descCurrentDbStr = currentDbConStr;
            WebDog.masterDb = AppUtils.getDbName(sysdataDbConStr);
            WebDog.ywDb = AppUtils.getDbName(currentDbConStr);
            // Only the exact product name "D9" gives "7"; any other name, including "d9", gives
            // "0".
            WebDog.ztVersion = productName == "D9" ? "7" : "0";

            IHashObject config = dataBaseOper.loadConfigDb();
            // A null config or an empty dognumber ends the check without contacting the server,
            // logging or writing the dongle log.
            string dogNumber = config == null ? string.Empty : config.GetValue<string>("dognumber", "");
            if (string.IsNullOrEmpty(dogNumber))
            {
                return;
            }
            Dictionary<string, object> request = dataBaseOper.updateSyncParams(sysdataDbConStr, productName, dogNumber, flag);
            // The indexer replaces any wsd already present in the parameters.
            request["wsd"] = wsd;
            // The result of updateFreshCacheDogData, not the raw server code, decides whether a
            // log entry is added.
            int code = dataBaseOper.updateFreshCacheDogData(sysdataDbConStr, productName, OnlineDogServer.Request("sync", request), WebDog.ywDb, flag);
            if (code != 0)
            {
                WebDog.logString += "※" + string.Format("同步加密锁dogNo:{0},返回:{1}/{2}", dogNumber, code, AppUtils.getCurrentTime());
            }
            // The log is written only for the exact string "1", after the sync, whatever code it
            // returned.
            if (writeDogLog == "1")
            {
                dataBaseOper.writeFindDogLog(dogNumber);
            }
        }
    }
}
