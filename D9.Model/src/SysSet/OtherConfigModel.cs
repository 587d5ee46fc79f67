using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 其他设置
    /// </summary>
   public class OtherConfigModel
    {
        /// <summary>
        /// 配置ID
        /// </summary>
        public string ConfigID { get; set; }

        /// <summary>
        /// 配置名称
        /// </summary>
        public string ConfigName { get; set; }

        /// <summary>
        /// 配置值
        /// </summary>
        public string ConfigValue { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 配置参数归属
        /// </summary>
        public string ConfigBelong { get; set; }
    }
}
