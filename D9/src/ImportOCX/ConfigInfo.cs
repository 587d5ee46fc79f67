
/*
 * Holds the settings given to bill import. The boolean switches are filled by name from SS_SysCfg
 * in ReadConfigInfo, UserID comes from the request, and BaseInfoKey and CheckerName are fixed.
 */
namespace D9.ImportOCX
{
    /// <summary>
    /// 系统配置信息
    /// </summary>
    public class ConfigInfo
    {
        public BaseInfoCheckerKey BaseInfoKey
        {
            get
            {
                return BaseInfoCheckerKey.ByCode;
            }
        }

        public string UserID { get; set; }

        public string CheckerName
        {
            get
            {
                return "超级用户";
            }
        }

        public bool PropertyM { get; set; }

        public bool HasWhsPt { get; set; }

        public bool UseBuyDiscount { get; set; }

        public bool UseSaleDiscount { get; set; }

        public bool UseMultiWhs { get; set; }
    }
}
