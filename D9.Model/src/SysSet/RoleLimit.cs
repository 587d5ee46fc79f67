/*
 * Serializable role-permission record whose equality and hash use only JurID, so collections treat
 * entries for the same permission as duplicates even when they belong to different roles.
 */
using System;
using D9.Model;
using D9.Interface.Model;
namespace D9.Model.SysSet
{
    /// <summary>
    /// 角色权限
    /// </summary>
    [Serializable]
    public class RoleLimit : IModel
    {
        /// <summary>
        /// 权限ID
        /// </summary>
        public int JurID { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        public int RoleID { get; set; }

        /// <summary>
        /// 使用标志
        /// </summary>
        public int Opp { get; set; }

        /// <summary>
        /// 菜单ID
        /// </summary>
        public int MenuID { get; set; }

        /// <summary>
        /// 权限类型
        /// </summary>
        public int JurTypeID { get; set; }
        

        public override bool Equals(object obj)
        {
            if (obj is RoleLimit)
            {
                RoleLimit item = obj as RoleLimit;

                // RoleID, Opp, MenuID and JurTypeID play no part in this check; for example JurID
                // 5 under role 1 equals JurID 5 under role 2.
                return this.JurID == item.JurID;
            }

            // Any argument that is not a RoleLimit, including null, falls back to reference
            // equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.JurID.GetHashCode();
        }
    }
}
