namespace D9.Model.SysSet
{
    /// <summary>
    /// 微信支付参数配置
    /// </summary>
    public enum WXConfigKey
    {
        /// <summary>
        /// Zero means no key. The real keys start at 101 and share group OT_OtherConfig with some
        /// OSConfigKey entries, so keep the labels distinct.
        /// </summary>
        None=0,

        /// <summary>
        /// 公众账号ID
        /// </summary>
        [EnumDescription("OT_OtherConfig","公众账号ID")]
        AppID=101,
        /// <summary>
        /// 子商户公众账号ID
        /// </summary>
        [EnumDescription("OT_OtherConfig", "子商户公众账号ID")]
        SubAppID=102,
        /// <summary>
        /// 商户号
        /// </summary>
        [EnumDescription("OT_OtherConfig", "商户号")]
        MchID=103,
        /// <summary>
        /// 子商户号
        /// </summary>
        [EnumDescription("OT_OtherConfig", "子商户号")]
        SubMchID=104,
        /// <summary>
        /// 是否自动下载微信CSV对账单
        /// </summary>
        [EnumDescription("OT_OtherConfig", "自动下载对账单")]
        AutoDownLoadWXBill=105,
        /// <summary>
        /// 自动下载微信对账单的时间
        /// </summary>
        [EnumDescription("OT_OtherConfig", "自动下载对账单时间")]
        DownloadWXBillTime=106,
        /// <summary>
        /// 可用付收款授权子商户号（收款单、其它收入单的微信收款）；代码未给出其 ConfigID，取其后的 107
        /// </summary>
        [EnumDescription("OT_OtherConfig", "可用付收款授权子商户号")]
        可用付收款授权子商户号=107
    }
}
