/*
 * Request descriptor for the OneV.HttpSDK client, typed to CheckAccountInfoResponse. It carries
 * whatever AopObject SetModel received as its body and returns it through the explicit IAopRequest
 * GetModel. It keeps an encryption flag that starts true and reports D9Version.InternalVersion as
 * product code and "1.0" as API version. GetParameters builds a new, empty AopDictionary on each
 * call.
 */
using System;
using System.Collections.Generic;
using OneV.HttpSDK;
namespace D9.Model.Api
{
    /// <summary>
    /// 帐套信息更新Api
    /// </summary>
    public class CheckAccountInfoRequest : IAopRequest<CheckAccountInfoResponse>
    {
        /// <summary>
        /// Stays true unless SetNeedEncrypt(false) runs.
        /// </summary>
        private bool _needEncrypt = true;
        private String apiVersion = "1.0";
        /// <summary>
        /// Null until SetModel runs; GetModel returns this same reference.
        /// </summary>
        private AopObject _obj;

        public string GetNotifyUrl()
        {
            return string.Empty;
        }

        public void SetNotifyUrl(string notifyUrl)
        {
        }

        /// <summary>
        /// 设置是否需要加密标准
        /// </summary>
        /// <param name="needEncrypt">是否需要加密</param>
        public void SetNeedEncrypt(bool needEncrypt)
        {
            this._needEncrypt = needEncrypt;
        }


        public bool GetNeedEncrypt()
        {
            return this._needEncrypt;
        }

        public string GetApiName()
        {
            return string.Empty;
        }

        public string GetProdCode()
        {
            return D9Version.InternalVersion;
        }

        public void SetProdCode(string prodCode)
        {
        }

        public void SetApiVersion(string apiVersion)
        {
        }

        public string GetApiVersion()
        {
            return this.apiVersion;
        }

        public IDictionary<string, string> GetParameters()
        {
            AopDictionary map = new AopDictionary();

            return map;
        }

        OneV.HttpSDK.AopObject IAopRequest<CheckAccountInfoResponse>.GetModel()
        {
            return this._obj;
        }

        public void SetModel(OneV.HttpSDK.AopObject bizModel)
        {
            _obj = bizModel;
        }
    }
}
