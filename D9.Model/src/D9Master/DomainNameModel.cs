namespace D9.Model.D9Master
{
    /// <summary>
    /// 类DomainName 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class DomainNameModel
    {
        /// <summary>
        /// 服务器域名
        /// </summary>
        public string domainname { get; set; }

        /// <summary>
        /// 服务器域名1
        /// </summary>
        public string domainname1 { get; set; }

        /// <summary>
        /// 服务器域名2
        /// </summary>
        public string domainname2 { get; set; }

        /// <summary>
        /// 服务器域名3
        /// </summary>
        public string domainname3 { get; set; }

        /// <summary>
        /// 服务器域名4
        /// </summary>
        public string domainname4 { get; set; }

        /// <summary>
        /// serverkey
        /// </summary>
        public string serverkey { get; set; }
    }   
}
