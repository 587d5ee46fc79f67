/*
 * A plain bag of settings for a cloud print service. Nothing here validates or defaults the
 * values, so each one stays null until it is set.
 */
namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// 云打印服务的接入配置：服务地址、打印企业、操作员和应用密钥，由产品按当前账套给出。
    /// </summary>
    public class GraspCloundPrintConfig
    {
        /// <summary>
        /// 云打印服务地址
        /// </summary>
        public string PrintServer { get; set; }

        public string PrintCompanyID { get; set; }

        public string PrintCompanyName { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string Operator { get; set; }

        public string AppPublicKey { get; set; }

        public string AppSecretKey { get; set; }
    }
}
