/*
 * Manages the hardware dongle bound to an account. Initialize fills the form from the page
 * parameters, decrypting the registration code with the dongle number as key and proposing a cloud
 * expiry date. Each web method passes the submitted data to a new DogManagerBLL. Activate, update
 * and unbind first add a uuid entry that GetHardWareInfoHash computes from the ServerID; the
 * status and binding checks pass the data through unchanged.
 */
using System;
using D9.BLL.Master;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using GarveVio;

namespace D9.Master
{
    public class DogActivate : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var p = (pageParams as IHashObject);
            Context["dbName"] = p.GetValue<string>("DbName");
            Context["ZtName"] = p.GetValue<string>("FullName");
            Context["ServerID"] = p.GetValue<string>("ServerID");
            Context["DogNumber"] = p.GetValue<string>("DogNumber");
            //解析加密注册码
            string _RegistionCode = AppUtils.posOmDecrypt(p.GetValue<string>("RegistionCode"), p.GetValue<string>("DogNumber"));
            // A decrypted value of "0" is shown as an empty field.
            Context["RegistionCode"] = _RegistionCode == "0" ? "" : _RegistionCode;
            string _SqlDate;
            DateTime _Date = DateTime.Now;
            _Date = _Date.AddYears(1);
            _Date = _Date.AddDays(-1);
            _SqlDate = _Date.ToString("yyyy-MM-dd");
            // The proposed date is one day short of a year from today, formatted yyyy-MM-dd. It is
            // used when either the stored expiry date or the dongle number is empty; otherwise the
            // stored date is kept.
            Context["CloudExpiringDate"] = string.IsNullOrEmpty(p.GetValue<string>("CloudExpiringDate")) || string.IsNullOrEmpty(p.GetValue<string>("DogNumber")) ? _SqlDate : p.GetValue<string>("CloudExpiringDate");
            // Only the user named master, in any letter case, gets the master view.
            Context["ismaster"] = (MasterSessionManager.GetMasterName.ToLower() == "master");
            Context["RegisterName"] = p.GetValue<string>("RegisterName");
        }

        /// <summary>
        /// 激活狗硬件信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int activateDogInformation(IHashObject data)
        {
            DogManagerBLL bll = new DogManagerBLL();
            //获取服务器编码
            data.Add("uuid", bll.GetHardWareInfoHash(data.GetValue<int>("ServerID", 0)));
            return bll.activateDogInformation(data);
        }

        /// <summary>
        /// 更新狗信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int updateDogInf(IHashObject data)
        {
            DogManagerBLL bll = new DogManagerBLL();
            data.Add("uuid", bll.GetHardWareInfoHash(data.GetValue<int>("ServerID", 0)));
            return bll.updateDogInf(data);
        }

        /// <summary>
        /// 解绑狗信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int unbundlingUuid(IHashObject data)
        {
            DogManagerBLL bll = new DogManagerBLL();
            data.Add("uuid", bll.GetHardWareInfoHash(data.GetValue<int>("ServerID", 0)));
            return bll.unbundlingUuid(data);
        }

        /// <summary>
        /// 检测授权狗的状态
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string checkDogStatus(IHashObject data)
        {
            DogManagerBLL bll = new DogManagerBLL();
            return bll.checkDogStatus(data);
        }

        /// <summary>
        /// 是否绑定账套
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool DogNumberIsBind(IHashObject data)
        {
            DogManagerBLL bll = new DogManagerBLL();
            return bll.DogNumberIsBind(data);
        }
 
    }
}
