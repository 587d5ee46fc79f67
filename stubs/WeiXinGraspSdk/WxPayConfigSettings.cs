// Stands in for WeiXinGraspSdk.WxPayConfigSettings of the WeChat Pay SDK: the merchant settings
// of each account (profile), kept in memory.
using System.Collections.Concurrent;

namespace WeiXinGraspSdk
{
    public static class WxPayConfigSettings
    {
        static readonly ConcurrentDictionary<string, WxPayConfig> configs = new ConcurrentDictionary<string, WxPayConfig>();

        /// <summary>
        /// 账套还没有配置时向应用索取配置
        /// </summary>
        public static event WeiXinConfigEventHandler WeiXinConfigEvent;

        public static void SetValue(string profile, WxPayConfig config)
        {
            configs[profile] = config;
        }

        public static bool IsSet(string profile)
        {
            return configs.ContainsKey(profile);
        }

        /// <summary>
        /// 账套的配置；没有时由 WeiXinConfigEvent 取得并记下，没有处理者时为 null
        /// </summary>
        public static WxPayConfig getValue(string profile)
        {
            WxPayConfig config;
            if (configs.TryGetValue(profile, out config))
            {
                return config;
            }
            WeiXinConfigEventHandler handler = WeiXinConfigEvent;
            if (handler == null)
            {
                return null;
            }
            config = handler(new WeiXinConfigEventArgs());
            if (config != null)
            {
                configs[profile] = config;
            }
            return config;
        }
    }
}
