/*
 * Serializable link between a role and a permission, with a row ID and a selected flag, each
 * property backed by a private field.
 */
using System;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 角色权限关系 数据模型
    /// </summary>
    [Serializable]
    public class Role_JurModel : IModel
    {
        private int _id = 0;
        private int _roleid = 0;
        private int _jurid = 0;
        /// <summary>
        /// _opp has no initializer, so it starts as false, just as the integer fields start at 0.
        /// </summary>
        private bool _opp;

        public int ID { set { _id = value; } get { return _id; } }

        /// <summary>
        /// 角色ID
        /// </summary>
        public int RoleID { set { _roleid = value; } get { return _roleid; } }

        /// <summary>
        /// 权限ID
        /// </summary>
        public int JurID { set { _jurid = value; } get { return _jurid; } }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool opp { set { _opp = value; } get { return _opp; } }
    }
}
