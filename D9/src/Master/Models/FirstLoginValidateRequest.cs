/*
 * Describes one call to the api.token.FirstLogin service, version 1.0, under OneV.HttpSDK's
 * IAopRequest contract. All data travels as the five string properties that GetParameters puts
 * into an AopDictionary, and GetModel returns null. GetNotifyUrl throws NotSupportedException, as
 * do the setters for API version, model, notify URL and product code. Only the encryption flag can
 * be changed after construction.
 */
using OneV.HttpSDK;
using System;
using System.Collections.Generic;

namespace D9.Master.Models
{
    public class FirstLoginValidateRequest : IAopRequest<FirstLoginValidateResponse>
    {
        /// <summary>
        /// Starts true, so requests are encrypted unless SetNeedEncrypt(false) is called first.
        /// </summary>
        bool _needEncrypt = true;

        public string DomainName { get; set; }

        public string SecurityKey { get; set; }

        public string SecuritySign { get; set; }

        public string Token { get; set; }

        public string PCID { get; set; }

        public string GetApiName()
        {
            return "api.token.FirstLogin";
        }

        public string GetApiVersion()
        {
            return "1.0";
        }

        public bool GetNeedEncrypt()
        {
            return _needEncrypt;
        }

        public string GetNotifyUrl()
        {
            throw new NotSupportedException();
        }

        public IDictionary<string, string> GetParameters()
        {
            AopDictionary aopDictionary = new AopDictionary
                {
                   { "DomainName", this.DomainName },
                   { "SecurityKey", this.SecurityKey },
                   { "SecuritySign", this.SecuritySign },
                   { "Token", this.Token },
                   { "PCID", this.PCID }
                };

            return aopDictionary;
        }

        public string GetProdCode()
        {
            // Reports D9Version.InternalVersion rather than a fixed string.
            return D9Version.InternalVersion;
        }

        public AopObject GetModel()
        {
            return null;
        }

        public void SetApiVersion(string apiVersion)
        {
            throw new NotSupportedException();
        }

        public void SetModel(AopObject bizModel)
        {
            throw new NotSupportedException();
        }

        public void SetNeedEncrypt(bool needEncrypt)
        {
            _needEncrypt = needEncrypt;
        }

        public void SetNotifyUrl(string notifyUrl)
        {
            throw new NotSupportedException();
        }

        public void SetProdCode(string prodCode)
        {
            throw new NotSupportedException();
        }
    }
}
