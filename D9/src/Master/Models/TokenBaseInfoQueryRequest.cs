/*
 * Describes the SDK call that looks up details for a token. The constructor stores the token,
 * GetParameters sends it as TokenCode to api.token.baseinfo, and the reply is typed as
 * TokenBaseInfoQueryResponse. Encryption is on by default.
 */
using System.Collections.Generic;
using OneV.HttpSDK;

namespace D9.Master.Models
{
    public class TokenBaseInfoQueryRequest : IAopRequest<TokenBaseInfoQueryResponse>
    {
        private string TokenInfo;

        public AopObject _bizModel;

        private string apiVersion = "1.0";

        private bool _needEncrypt = true;

        public TokenBaseInfoQueryRequest(string token)
        {
            TokenInfo = token;
        }
        public string GetApiName()
        {
            return "api.token.baseinfo";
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
            AopDictionary pdic = new AopDictionary();
            pdic.Add("TokenCode",TokenInfo);
            return pdic;
        }

        public string GetProdCode()
        {
            // The product code is the build's internal version, the same value First checks
            // against the stored account-set version.
            return D9Version.InternalVersion;
        }

        /// <summary>
        /// Ignores its argument, so GetApiVersion keeps returning 1.0.
        /// </summary>
        public void SetApiVersion(string apiVersion)
        {
        }

        public void SetNeedEncrypt(bool needEncrypt)
        {
            _needEncrypt = needEncrypt;
        }

        public void SetNotifyUrl(string notifyUrl)
        {
        }

        public void SetProdCode(string prodCode)
        {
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
