namespace D9.BLL.SysSet
{
    using D9.DAL.SysSet;
    using D9.Model.SysSet;

    /// <summary>
    /// 微信支付参数的取得：当前账套库 OT_OtherConfig 中 ConfigID 为 WXConfigKey 值的一行
    /// </summary>
    public static class WXConfigData
    {
        /// <summary>
        /// 取参数，没有时为 T 的缺省值
        /// </summary>
        public static T GeteValue<T>(WXConfigKey key)
        {
            return GeteValue<T>(key, default(T));
        }

        /// <summary>
        /// 取参数，没有时为 defValue
        /// </summary>
        public static T GeteValue<T>(WXConfigKey key, T defValue)
        {
            object value = new WXPaySetDAL(SessionManager.ConnectionString, string.Empty).QueryConfigValue((int)key);
            return value == null ? defValue : ConfigData.ConvertValue<T>(value, defValue);
        }
    }
}
