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

namespace D9.BLL.Master
{
    public class DogManagerBLL : BaseBLLParent
    {

        public string wsd = Galbenia.Configuration.AppSettings.GetString("DebugWsd");





        public void updateaAccountRemark(string accountnameaid, string remark)
        {
            using (var db = CreateDB())
            {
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


            if (ExistsDogNumber(data.GetValue<string>("dognumber", ""), data.GetValue<string>("ztname", "")))
            {
                return 6;
            }
            else
            {
                using (var db = CreateDB())
                {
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
            param.Add("uuid", GetHardWareInfoHash());

            Dictionary<string, object> result = (Dictionary<string, object>)GarveVio.GarveVio.getVerificaDogInfo(param, wsd);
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
            foreach (ManagementObject moelement in getallmos)
            {
                //出厂ID，每台机器唯一，可用于系统标识
                strUuid = moelement["uuid"].ToString();
            }

            return strUuid;
        }


    }
}
