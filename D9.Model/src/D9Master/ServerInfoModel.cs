using System;
using D9.Interface.Model;

namespace D9.Model.D9Master
{
    /// <summary>
    /// Serializable. Serializing it also carries the SQL password and the RDS keys below, since
    /// they are plain string properties.
    /// </summary>
    [Serializable]
    public class ServerInfoModel : IModel
    {
        #region IModel 成员

        /// <summary>
        /// 表名
        /// </summary>
        /// <returns></returns>
        public string TableName()
        {
            // Fixed table name used wherever this model is mapped to SQL. Changing it points reads
            // and writes at another table.
            return "ServerInfo";
        }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 服务器名
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// 服务器路径
        /// </summary>
        public string ServerPath { get; set; }
        /// <summary>
        /// 服务器SQlSever名
        /// </summary>
        public string SqlServerName { get; set; }
        /// <summary>
        /// 服务器SqlServer用户名
        /// </summary>
        public string SqlUserName { get; set; }
        /// <summary>
        /// 服务器Sql密码
        /// </summary>
        public string SqlPassword { get; set; }
        /// <summary>
        /// SqlServer路径
        /// </summary>
        public string ServerD9Path { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否是母服务器
        /// </summary>
        public int IsMasterServer { get; set; }
        /// <summary>
        /// UUID
        /// </summary>
        public string UUID { get; set; }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string SoftwareVersion { get; set; }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public int DatabaseType { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public string ProjectID { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public string InstanceID { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public string AccessKeyId { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public string SecretAccessKey { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public string BackUpID { get; set; }
        /// <summary>
        /// RDS相关
        /// </summary>
        public int RDSAreaID { get; set; }

        #endregion
    }
}
