using D9.Interface.Model;

namespace D9.Model.Api
{
    /// <summary>
    /// 业务账套数据库链接
    /// </summary>
    public class D9DBInfo_Model : IModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 应用ID标识
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public int DBType { get; set; }
        /// <summary>
        /// 数据库路径
        /// </summary>
        public string DBPath { get; set; }
        /// <summary>
        /// 链接路径
        /// </summary>
        public string LinkPath { get; set; }
        /// <summary>
        /// 数据库端口
        /// </summary>
        public string Point { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 服务器节点
        /// </summary>
        public string ServerNode { get; set; }
        /// <summary>
        /// 钥匙标识
        /// </summary>
        public string AccessKey { get; set; }
        /// <summary>
        /// 钥匙秘钥
        /// </summary>
        public string AccessKeySecret { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DBName { get; set; }
        /// <summary>
        /// 配置名称
        /// </summary>
        public string ConfigName { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string ServerKey { get; set; }
        /// <summary>
        /// 备份路径
        /// </summary>
        public string BakPath { get; set; }
    }
}
