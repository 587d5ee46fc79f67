// Stands in for MyGJP.SDK.InterfaceHandle.OtherHandle of the shop platform SDK: the platform
// calls that take no request entity.
using Galbenia.Web.Script;

namespace MyGJP.SDK.InterfaceHandle
{
    public static class OtherHandle
    {
        /// <summary>
        /// 网店下拉数据；没有应答时为 code 与 msg 两项的错误应答
        /// </summary>
        public static IHashObject GetShopItemsData()
        {
            return ApiClient.Call("GetShopItemsData", null).ToReply();
        }

        /// <summary>
        /// 平台为 data 中的用户签发的登录地址；调用不成功时为空串
        /// </summary>
        public static string GetLoginUrl(HashObject data)
        {
            ApiResult result = ApiClient.Call("GetLoginUrl", data);
            if (result.P_Code != ProcessCode.Success || result.ResultData == null)
            {
                return string.Empty;
            }
            return result.ResultData.GetValue<string>("url", string.Empty);
        }
    }
}
