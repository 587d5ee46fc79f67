using System;
using D9.Model;
using D9.Interface.Model;

namespace D9.Model
{
    /// <summary>
    /// 账套信息
    /// </summary>
    [Serializable]
    public class D9ZTInfoModel 
    {
        /// <summary>
        /// 账套代码
        /// </summary>
        public string ZTCode { get; set; }
        /// <summary>
        /// 账套名称
        /// </summary>
        public string ZTName { get; set; }
        /// <summary>
        /// 账套是否被冻结，1冻结，0未冻结
        /// </summary>
        public int Frozen { get; set; }
        /// <summary>
        /// 版本编码：标准版1立式
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 版本类别：1 大师版（批发属性），2 标准版（零售属性），3 工程版
        /// </summary>
        public string VersionCategory { get; set; }

        /// <summary>
        /// 暴雪收银 0 关闭，1 开启
        /// </summary>
        public int IsOpen { get; set; }
        /// <summary>
        /// 0 账套对外可以查询，编辑 ， 1 账套对外只允许查询，不允许编辑
        /// </summary>
        public int Readonly { get; set; }
        /// <summary>
        /// 账套序号,每一个账套唯一一个序号
        /// </summary>
        public int ZTNumber { get; set; }
        /// <summary>
        /// 账套密钥
        /// </summary>
        public string ZTSecret { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string Authorkey { get; set; }

        /// <summary>
        /// 账套创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 是否是试用账套
        /// </summary>
        public int IsTryOut{get;set;}
        /// <summary>
        /// 1、账套暂停，0、账套正常
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// Pos账户数量
        /// </summary>
        public int UserCount { get; set; }

        /// <summary>
        /// 授权到期时间
        /// </summary>
        public DateTime Exprtime { get; set; }
        /// <summary>
        /// 授权pcID
        /// </summary>
        public string Pcid { get; set; }

        /// <summary>
        /// 授权ApPID
        /// </summary>
        public string APPID { get; set; }

        /// <summary>
        /// appsecret 用于sdk授权
        /// </summary>
        public string PublicKey { get; set; }
    }
}
