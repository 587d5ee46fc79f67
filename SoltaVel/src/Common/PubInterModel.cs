namespace SoltaVel.Common
{
    /// <summary>
    /// 接口公共参数：每个请求都带账套数据库名和登录用户
    /// </summary>
    public class PubInterModel
    {
        /// <summary>
        /// 账套数据库名
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// 登录用户ID
        /// </summary>
        public string LoginID { get; set; }
    }
}
