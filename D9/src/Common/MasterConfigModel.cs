namespace D9.Common
{
    /// <summary>
    /// 主库配置: the settings of the current account that come from the master side (its company
    /// in D9Master, the operator) and the cloud print service settings of Web.config.
    /// </summary>
    public class MasterConfigModel
    {
        /// <summary>
        /// 云打印服务地址 (appSettings CloudPrintURL)
        /// </summary>
        public string CloudPrintURL { get; set; }

        public string CloudPrintPublicKey { get; set; }

        public string CloudPrintSecretKey { get; set; }

        /// <summary>
        /// 当前账套的企业名称 (D9Master.dbo.Customer)
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 当前操作员
        /// </summary>
        public string UserName { get; set; }
    }
}
