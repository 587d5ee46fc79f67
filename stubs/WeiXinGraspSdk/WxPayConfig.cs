// Stands in for WeiXinGraspSdk.WxPayConfig of the WeChat Pay SDK: one account's merchant settings.
namespace WeiXinGraspSdk
{
    public class WxPayConfig
    {
        public string AppID { get; set; }

        public string AppSecret { get; set; }

        /// <summary>
        /// 服务商商户号
        /// </summary>
        public string ServerMCHID { get; set; }

        public string ServerKey { get; set; }

        /// <summary>
        /// 子商户号
        /// </summary>
        public string Sub_MCHID { get; set; }

        /// <summary>
        /// 支付结果通知地址
        /// </summary>
        public string Notity_URL { get; set; }

        /// <summary>
        /// 退款证书的路径与密码
        /// </summary>
        public string SSLCert_Path { get; set; }

        public string SSLCert_Password { get; set; }

        public int Log_Level { get; set; }

        public int Report_Level { get; set; }
    }
}
