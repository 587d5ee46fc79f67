// Stands in for WeiXinGraspSdk.WxPayApi of the WeChat Pay SDK. No WeChat Pay service is reached
// from here: every call answers as WeChat does when a request fails (return_code FAIL).
namespace WeiXinGraspSdk
{
    public static class WxPayApi
    {
        /// <summary>
        /// 下载对账单；微信支付服务不可达，应答 return_code 为 FAIL
        /// </summary>
        public static WxPayData DownloadBill(WxPayData inputObj, string profile, int timeOut)
        {
            WxPayData result = new WxPayData();
            result.SetValue("return_code", "FAIL");
            result.SetValue("return_msg", "无法连接微信支付服务，对账单未下载");
            return result;
        }

        /// <summary>
        /// 申请退款；微信支付服务不可达，应答 return_code 为 FAIL，不退款
        /// </summary>
        public static WxPayData Refund(WxPayData inputObj, string profile, int timeOut)
        {
            WxPayData result = new WxPayData();
            result.SetValue("return_code", "FAIL");
            result.SetValue("return_msg", "无法连接微信支付服务，未退款");
            return result;
        }
    }
}
