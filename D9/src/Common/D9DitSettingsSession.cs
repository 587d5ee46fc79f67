using System;
using System.Web;
using D9.BLL;
using D9.BLL.SysConfig;
using D9.DAL.SysConfig;

namespace D9.Common
{
    /// <summary>
    /// 账套的小数位数设置：单价、数量、金额、折扣、税率的小数位数，及显示时是否补零
    /// </summary>
    [Serializable]
    public class NewD9Settings
    {
        /// <summary>
        /// 单价小数位数
        /// </summary>
        public int PriceDit { get; set; }

        /// <summary>
        /// 数量小数位数
        /// </summary>
        public int QtyDit { get; set; }

        /// <summary>
        /// 金额小数位数
        /// </summary>
        public int TotalDit { get; set; }

        /// <summary>
        /// 折扣小数位数
        /// </summary>
        public int DiscountDit { get; set; }

        /// <summary>
        /// 税率小数位数
        /// </summary>
        public int TaxRateDit { get; set; }

        /// <summary>
        /// 单价补零
        /// </summary>
        public bool IsPriceZeroFill { get; set; }

        /// <summary>
        /// 数量补零
        /// </summary>
        public bool IsQtyZeroFill { get; set; }

        /// <summary>
        /// 金额补零
        /// </summary>
        public bool IsTotalZeroFill { get; set; }

        /// <summary>
        /// 折扣补零
        /// </summary>
        public bool IsDiscountZeroFill { get; set; }

        /// <summary>
        /// 税率补零
        /// </summary>
        public bool IsTaxRateZeroFill { get; set; }
    }

    /// <summary>
    /// 当前账套的小数位数设置，取自账套库的其它配置（SS_OtherCfg，CfgName 为属性名），
    /// 按账套缓存在会话中；没有会话时每次读库
    /// </summary>
    public static class D9DitSettingsSession
    {
        /// <summary>
        /// 没有配置时的小数位数
        /// </summary>
        public const int DefaultDit = 2;

        private const string SessionKeyPrefix = "D9DitSettings|";

        /// <summary>
        /// 取当前账套的小数位数设置
        /// </summary>
        public static NewD9Settings GetDitSessionValue()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
            {
                return Read(new SysConfigBLL());
            }
            // The key names the account, so a change of account reads its own settings.
            string key = SessionKeyPrefix + SessionManager.DBName;
            NewD9Settings settings = context.Session[key] as NewD9Settings;
            if (settings == null)
            {
                settings = Read(new SysConfigBLL());
                context.Session[key] = settings;
            }
            return settings;
        }

        /// <summary>
        /// 从账套库读设置：位数不是 0 到 10 的整数时为 DefaultDit，补零为 1 或 true 时启用
        /// </summary>
        internal static NewD9Settings Read(SysConfigBLL config)
        {
            // All ten settings are read over one connection.
            SysConfigDAL dal = config.DAL;
            return config.CreateDbHelper(() => new NewD9Settings
            {
                PriceDit = ReadDit(dal, "PriceDit"),
                QtyDit = ReadDit(dal, "QtyDit"),
                TotalDit = ReadDit(dal, "TotalDit"),
                DiscountDit = ReadDit(dal, "DiscountDit"),
                TaxRateDit = ReadDit(dal, "TaxRateDit"),
                IsPriceZeroFill = ReadFlag(dal, "IsPriceZeroFill"),
                IsQtyZeroFill = ReadFlag(dal, "IsQtyZeroFill"),
                IsTotalZeroFill = ReadFlag(dal, "IsTotalZeroFill"),
                IsDiscountZeroFill = ReadFlag(dal, "IsDiscountZeroFill"),
                IsTaxRateZeroFill = ReadFlag(dal, "IsTaxRateZeroFill")
            });
        }

        private static int ReadDit(SysConfigDAL dal, string name)
        {
            int dit;
            // Math.Round accepts at most 15 digits; the settings page offers far fewer.
            if (int.TryParse((dal.GetSS_OtherCfgValue(name) ?? string.Empty).Trim(), out dit) && dit >= 0 && dit <= 10)
            {
                return dit;
            }
            return DefaultDit;
        }

        private static bool ReadFlag(SysConfigDAL dal, string name)
        {
            string value = (dal.GetSS_OtherCfgValue(name) ?? string.Empty).Trim();
            bool flag;
            return value == "1" || (bool.TryParse(value, out flag) && flag);
        }
    }
}
