/*
 * Describes the Api.Get.Token call, which yields a TokenQueryResponse. GetParameters returns an
 * empty dictionary, so any data has to come through the model passed to SetModel, such as a
 * TokenQueryModel. Encryption and API version can be changed through their setters. GetPCID
 * supplies a machine identifier read through WMI.
 */
using System.Collections.Generic;
using OneV.HttpSDK;
using System.Management;

namespace D9.Master.Models
{
    public class TokenQueryRequest:IAopRequest<TokenQueryResponse>
    {
        private bool _needEncrypt = true;
        private string apiVersion = "1.0";

        private AopObject _bizModel;
        
        public string GetApiName()
        {
            return "Api.Get.Token";
        }

        public string GetApiVersion()
        {
            return apiVersion;
        }

        public bool GetNeedEncrypt()
        {
            return _needEncrypt;
        }

        public string GetNotifyUrl()
        {
            return string.Empty;
        }

        public IDictionary<string, string> GetParameters()
        {
            return new AopDictionary();
        }

        public string GetProdCode()
        {
            return D9Version.InternalVersion.ToString();
        }

        public void SetApiVersion(string apiVersion)
        {
            this.apiVersion = apiVersion;
        }

        public void SetNeedEncrypt(bool needEncrypt)
        {
            this._needEncrypt = needEncrypt;
        }

        public void SetNotifyUrl(string notifyUrl)
        {
        }

        public void SetProdCode(string prodCode)
        {
        }

        /// <summary>
        /// Reads the uuid property of Win32_ComputerSystemProduct through WMI. With several
        /// instances the last one enumerated wins, and with none the result is empty. Any
        /// exception, such as a missing uuid value or a failed WMI query, also yields an empty
        /// string.
        /// </summary>
        public string GetPCID()
        {
            try
            {
                ManagementClass cimobject1 = new ManagementClass("Win32_ComputerSystemProduct");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();
                string id = "";
                foreach (ManagementObject mo1 in moc1)
                {
                    id = mo1["uuid"].ToString();
                }
                return id;
            }
            catch
            {
                return string.Empty;
            }
           
        }

        public AopObject GetModel()
        {
            return _bizModel;
        }

        public void SetModel(AopObject bizModel)
        {
            this._bizModel = bizModel;
        }
    }
}
