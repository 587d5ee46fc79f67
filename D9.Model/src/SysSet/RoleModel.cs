using System.Collections.Generic;
using D9.Interface.Model;
using System.Collections;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 角色 数据模型。
    /// </summary>
    public class RoleModel : IModel
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public int RoleID { get; set; }

        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string DESCRIBE { get; set; }

        /// <summary>
        /// 使用标志，目前无意义，默认为1
        /// </summary>
        public int Stt { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 传输菜单数据
        /// </summary>
        public IList EList { get; set; }
    }
}
