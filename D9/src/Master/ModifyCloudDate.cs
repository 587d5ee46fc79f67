/*
 * Drives the dialog that changes an account set's cloud expiry date. Initialize copies the
 * selected row's fields into the page context. In multi-server mode it asks DogManagerBLL for dog
 * data to decide whether the cloud dog number field is shown. doModifyCloudExDate can take the
 * expiry date from a cloud dog, then saves through AccountManageBLL. Dog results are read by key,
 * so getValidDseriesDogData must return every key used here.
 */
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model;
using D9.Model.D9Master;
using System.Collections.Generic;
using System.Configuration;
using System;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using GarveVio;

namespace D9.Master
{
    /// <summary>
    ///修改云到期日 的摘要说明 
    /// </summary>
    public class ModifyCloudDate : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject data = (HashObject)pageParams;
            // Missing identifying fields fall back to the string "0", the date to an empty string.
            this.Context["aid"] = data.GetValue<string>("AId", "0");
            this.Context["usercode"] = data.GetValue<string>("UserCode", "0");
            this.Context["fullname"] = data.GetValue<string>("FullName", "0");
            this.Context["dbname"] = data.GetValue<string>("DbName", "0");
            this.Context["date"] = data.GetValue<string>("CloudExpiringDate", "");
            // Hidden and empty unless one of the two checks below turns it on.
            this.Context["CloudVisible"] = false;
            this.Context["Cloud"] = "";
            if (  Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1
                && !string.IsNullOrEmpty(data.GetValue<string>("DogNumber", "")))
            {
                Dictionary<string, object> dic = new DogManagerBLL().getValidDseriesDogData(data);
                if (dic["DogErrorCode"].ToString() == "0")
                {
                    // An account with no ExpiringDate shows the field as soon as the dog's enddate
                    // lies in the past; enddate must parse as a date or this throws.
                    if (string.IsNullOrEmpty(data.GetValue<string>("ExpiringDate", "")) && DateTime.Parse(dic["enddate"].ToString()) < DateTime.Now)
                    {
                        this.Context["CloudVisible"] = true;
                        this.Context["Cloud"] = data.GetValue<string>("CloudDogNumber", "");
                    }
                    // With an ExpiringDate present, a past enddate shows the field only when
                    // AppUtils.posOmDecrypt of desd9enddate, keyed by dognumber, differs from
                    // enddate written as yyyy-MM-dd.
                    if (!string.IsNullOrEmpty(data.GetValue<string>("ExpiringDate", "")) && DateTime.Parse(dic["enddate"].ToString()) < DateTime.Now)
                    {
                        if (AppUtils.posOmDecrypt(dic["desd9enddate"].ToString(), dic["dognumber"].ToString())
                            != DateTime.Parse(dic["enddate"].ToString()).ToString("yyyy-MM-dd"))
                        {
                            this.Context["CloudVisible"] = true;
                            this.Context["Cloud"] = data.GetValue<string>("CloudDogNumber", "");
                        }
                    }
                }
            }
        }


        [WebMethod]
        public IResultData doModifyCloudExDate(D9AccountModel model)
        {
            // When a cloud dog number is given, the dog's saasserverexpireddate replaces the date
            // sent by the client. A nonzero DogErrorCode or an empty date returns ErrorCode -1
            // before anything is saved.
            if (!string.IsNullOrEmpty(model.CloudDogNumber))
            {
                IHashObject param = new HashObject();
                param.Add("DogNumber", model.CloudDogNumber);
                param.Add("RegistionCode", model.RegistionCode);
                param.Add("RegisterName", model.RegisterName);
                param.Add("ServerID", model.ServerID);
                Dictionary<string, object> dic = new DogManagerBLL().getValidDseriesDogData(param);
                IResultData result2 = new ResultData(); ;
                if (dic["DogErrorCode"].ToString() != "0")
                {
                    result2.ErrorCode = -1;
                    result2.Msg = string.Format("D9云技术狗号获取信息错误，错误码：{0}，请确认！", dic["DogErrorCode"].ToString());
                    return result2;
                }
                if (string.IsNullOrEmpty(dic["saasserverexpireddate"].ToString()))
                {
                    result2.ErrorCode = -1;
                    result2.Msg = "D9云技术狗号获取到期日期为空，请确认！";
                    return result2;
                }
                model.CloudExpiringDate = dic["saasserverexpireddate"].ToString();
            }
            IResultData result = new ResultData(); ;
            // The IsMultiServer setting is handed to the BLL as an integer.
            return new AccountManageBLL().doModifyCloudExDate(model, Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
        }
    }
}
