/*
 * Backs the install page's account activation. AccountActive first compares the version stored in
 * the account-set configuration under ConfigID 200 with the software's internal version, and
 * returns error code -2 if they differ. It then trims the posted fields. It rejects a company code
 * shorter than six characters, or a name shorter than two, with a TipInfoException. When every
 * check passes, it returns the result object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using D9.Master;
using D9.Model.CustomException;
using D9.Model.D9Master;
using D9.Common;
using System.Data;
using Newtonsoft.Json;
using StructureMap;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.BLL.SysSet;
using D9.Model.SysSet;

namespace D9.install
{
    public class First : Page
    {


        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public IResultData AccountActive(IHashObject data)
        {
            var resultData = ObjectFactory.GetInstance<IResultData>();

            // The version check runs before any input is read, so a mismatched database fails even
            // when the input is valid.
            if(!GetOConfigVersion().Equals(D9Version.InternalVersion))
            {
                resultData.ErrorCode = -2;
                resultData.Msg = "当前账套版本与软件版本不符！";
                return resultData;
            }


            string accountcode = data.GetValue<string>("AccountCode", string.Empty).Trim();
            string accountname = data.GetValue<string>("AccountName", string.Empty).Trim();
            string customerkey = data.GetValue<string>("LincenseID", string.Empty).Trim();
            string registrationcode = data.GetValue<string>("LincenseKey", string.Empty).Trim();
            string constr = D9.Common.LoadDataAccess.GetConnection();
            Dictionary<string, string> signdic = new Dictionary<string, string>();
            signdic.Add("RegistrationCode", registrationcode);
            signdic.Add("CustomerKey", customerkey);
            signdic.Add("DBName", D9.Common.LoadDataAccess.GetConfigDBName());
            signdic.Add("ZTCode", accountname);
            bool isTryout = data.GetValue<bool>("IsTryout", true);
            // Lengths are counted after Trim, so "ABC123  " passes with 6 characters while " AB12
            // " fails with 4.
            if (string.IsNullOrWhiteSpace(accountcode) || accountcode.Length < 6)
            {
                throw new TipInfoException("公司编号不能为空,或者公司编号长度小于六位");
            }
            if (string.IsNullOrWhiteSpace(accountname) || accountname.Length < 2)
            {
                throw new TipInfoException("公司名称不能为空,或者公司名称长度小于2位");
            }

            return resultData;
        }

        public string GetOConfigVersion()
        {
             var sysbll = new AboutSoftBLL();
                 List<OtherConfigModel> data = new List<OtherConfigModel>();
                 data = sysbll.GetOtherConfig(D9.Common.LoadDataAccess.GetConnection());
                 // SingleOrDefault throws if more than one configuration row has ConfigID 200.
                 var  model = data.Where(c => c.ConfigID == "200").SingleOrDefault();
                 return model.ConfigValue;
        }

    }
}
