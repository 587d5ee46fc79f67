/*
 * Manages encryption dongles (加密锁) bound to accounts, combining GarveVio.GarveVio calls with
 * master-database updates through DogManagerDAL. Activation and modification act on the dongle
 * through GarveVio first. Only when GarveVio answers 0 do they write the account's cloud expiry
 * date to the database. Status queries send the dongle number, the register code and a machine
 * UUID read over WMI from Win32_ComputerSystemProduct. That UUID comes either from this machine or
 * from a registered server looked up by ID. The wsd value goes with every GarveVio call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using Galbenia.Web.Script;
using D9.DAL.Master;
using GarveVio;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using Galbenia.Configuration;
using D9.Common;
using D9.DAL.Login;
using D9.Model.D9Master;

namespace D9.BLL.Master
{
    public class DogManagerBLL : BaseBLLParent
    {

        /// <summary>
        /// Read from the DebugWsd application setting when the object is created, and passed
        /// unchanged to GarveVio.
        /// </summary>
        public string wsd = Galbenia.Configuration.AppSettings.GetString("DebugWsd");





        public void updateaAccountRemark(string accountnameaid, string remark)
        {
            using (var db = CreateDB())
            {
                // Both strings are trimmed before the update, so a null argument throws here.
                DogManagerDAL.updateAccountRemark(db, accountnameaid.Trim(), remark.Trim());
            }
        }

        public bool ExistsDogNumber(string DogNumber, string ztname)
        {
            using (var db = CreateDB())
            {
                return DogManagerDAL.ExistsDogNumber(db, DogNumber, ztname);
            }
        }



        /// <summary>
        /// 激活加密锁
        /// </summary>
        /// <param name="data"></param>
        public int activateDogInformation(IHashObject data)
        {
            int icount = -1;


            // If the dongle number is already on record for this account name, the method returns
            // 6 at once and GarveVio is never called.
            if (ExistsDogNumber(data.GetValue<string>("dognumber", ""), data.GetValue<string>("ztname", "")))
            {
                return 6;
            }
            else
            {
                using (var db = CreateDB())
                {
                    // Only a GarveVio answer of 0 leads to saving the cloud expiry date, and the
                    // DAL's result then replaces it. Any other answer, for example 3, is returned
                    // unchanged.
                    icount = GarveVio.GarveVio.activateDogInformation(data.GetValue<string>("dbname", ""), "D9", db.ConnectionString, data, wsd);
                    if (icount == 0)
                    {
                        return DogManagerDAL.updateCloudExpiringDate(db, data.GetValue<string>("ztname", ""), data.GetValue<string>("cloudexpiringdate", ""));
                    }


                }
            }
            return icount;
        }

        /// <summary>
        /// 加密锁信息修改
        /// </summary>
        /// <param name="data"></param>
        public int updateDogInf(IHashObject data)
        {
            int icount = -1;
            using (var db = CreateDB())
            {
                // Follows the same rule as activation: a 0 from updateDog triggers the expiry-date
                // write, and that write's result is returned instead.
                icount = GarveVio.GarveVio.updateDog(data.GetValue<string>("dognumber", ""), db.ConnectionString, "D9", wsd, data.GetValue<string>("dbname", ""));
                if (icount == 0)
                {
                    return DogManagerDAL.updateCloudExpiringDate(db, data.GetValue<string>("ztname", ""), data.GetValue<string>("cloudexpiringdate", ""));
                }
            }
            return icount;
        }



        /// <summary>
        /// 加密锁解绑Uuid
        /// </summary>
        /// <param name="data"></param>
        public int unbundlingUuid(IHashObject data)
        {
            int icount = -1;
            using (var db = CreateDB())
            {



                // GarveVio returns text, which int.TryParse turns into the result. A reply that is
                // not an integer leaves icount at 0, because TryParse resets its out value on
                // failure.
                int.TryParse(GarveVio.GarveVio.unbundlingUuid(data["dognumber"].ToString().Trim(), data["registerCode"].ToString().Trim(), 1, db.ConnectionString, wsd, "D9", data.GetValue<string>("dbname")), out icount);


            }
            return icount;
        }

        /// <summary>
        /// 加密锁信息
        /// </summary>
        /// <param name="data"></param>
        public string checkDogStatus(IHashObject data)
        {

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("dogNumber", data["dognumber"].ToString().Trim());
            param.Add("registerCode", data["registerCode"].ToString().Trim());
            // The UUID sent here always belongs to this machine, whereas getValidDseriesDogData
            // can send a registered server's UUID.
            param.Add("uuid", GetHardWareInfoHash());

            Dictionary<string, object> result = (Dictionary<string, object>)GarveVio.GarveVio.getVerificaDogInfo(param, wsd);
            // The GarveVio reply is cast to Dictionary<string, object>, and only its
            // RegisterStatus entry is returned.
            return result["RegisterStatus"].ToString();

        }

        /// <summary>
        /// 验证加密锁是否已经绑定过
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool DogNumberIsBind(IHashObject data)
        {
            using (var db = CreateDB())
            {
                return DogManagerDAL.DogNumberIsBind(db, data["dognumber"].ToString(), data["ztname"].ToString());
            }
        }


        /// <summary>
        /// 获取uuid(加密狗专用的唯一性验证）
        /// </summary>
        /// <returns></returns>
        public string GetHardWareInfoHash()
        {

            string strUuid = string.Empty;
            ManagementClass recmc = new ManagementClass("Win32_ComputerSystemProduct");//可查看机器唯一标识
            ManagementObjectCollection getallmos = recmc.GetInstances();
            // If WMI returns several instances, the last UUID wins. With none, the result is an
            // empty string.
            foreach (ManagementObject moelement in getallmos)
            {
                //出厂ID，每台机器唯一，可用于系统标识
                strUuid = moelement["uuid"].ToString();
            }

            return strUuid;
        }

        /// <summary>
        /// 获取服务器的uuid：serverID 为0（本服务器）时为本机的uuid，否则为服务器列表（ServerInfo）中
        /// 该服务器地址所在机器的uuid
        /// </summary>
        /// <param name="serverID">服务器ID（ServerInfo.ID）</param>
        public string GetHardWareInfoHash(int serverID)
        {
            // Zero or a negative ID means this machine, which the parameterless overload handles.
            if (serverID <= 0)
            {
                return GetHardWareInfoHash();
            }
            ServerInfoModel server;
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(LoadDataAccess.D9MasterConnectionString))
            {
                server = new LoginDAL(task).GetServerInfo(serverID);
            }
            if (server == null)
            {
                // An unknown server ID aborts with CustomAbortException rather than returning an
                // empty UUID.
                throw new CustomAbortException("服务器" + serverID + "不存在");
            }
            string path = server.ServerPath;
            if (!path.ToLower().Contains("http://") && !path.ToLower().Contains("https://"))
            {
                path = "http://" + path;
            }
            // Reads the UUID through remote WMI on that host's root\cimv2 namespace, so the web
            // process needs WMI access to that server.
            ManagementScope scope = new ManagementScope(@"\\" + new Uri(path).Host + @"\root\cimv2");
            string strUuid = string.Empty;
            ManagementClass recmc = new ManagementClass(scope, new ManagementPath("Win32_ComputerSystemProduct"), null);
            foreach (ManagementObject moelement in recmc.GetInstances())
            {
                strUuid = moelement["uuid"].ToString();
            }
            return strUuid;
        }

        /// <summary>
        /// 向加密锁服务器查询加密锁（DogNumber、RegistionCode、RegisterName，绑定服务器 ServerID）的信息，
        /// 返回服务器的回答（DogErrorCode 为0时有 enddate、desd9enddate、dognumber、saasserverexpireddate 等）
        /// </summary>
        public Dictionary<string, object> getValidDseriesDogData(IHashObject data)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("dogNumber", data.GetValue<string>("DogNumber", "").Trim());
            param.Add("registerCode", data.GetValue<string>("RegistionCode", "").Trim());
            // RegisterName is sent untrimmed, while the dongle number and register code are
            // trimmed. The UUID belongs to the server in ServerID, where 0 means this machine.
            param.Add("registerName", data.GetValue<string>("RegisterName", ""));
            param.Add("uuid", GetHardWareInfoHash(data.GetValue<int>("ServerID", 0)));
            return (Dictionary<string, object>)GarveVio.GarveVio.getVerificaDogInfo(param, wsd);
        }


    }
}
