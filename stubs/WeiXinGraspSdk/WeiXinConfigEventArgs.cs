// Stands in for WeiXinGraspSdk.WeiXinConfigEventArgs and WeiXinConfigEventHandler of the WeChat
// Pay SDK: the event by which the SDK asks the application for the merchant settings it lacks.
using System;

namespace WeiXinGraspSdk
{
    public class WeiXinConfigEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 返回当前账套的微信支付配置
    /// </summary>
    public delegate WxPayConfig WeiXinConfigEventHandler(WeiXinConfigEventArgs args);
}
