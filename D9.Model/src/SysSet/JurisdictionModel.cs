/*
 * Serializable permission record keeping its ID, name, menu ID and type ID in private fields
 * behind properties; the integer fields start at 0 and the name at null.
 */
using System;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 权限 数据模型
    /// </summary>
    [Serializable]
    public class JurisdictionModel : IModel
    {
        private int _jurid = 0;
        private int _menuid = 0;
        /// <summary>
        /// The type codes listed on JurTypeID are not enforced here, and its setter accepts any
        /// integer.
        /// </summary>
        private int _jurtypeid = 0;
        private string _jurname;

        /// <summary>
        /// 权限ID
        /// </summary>
        public int JurID
        {
            set { _jurid = value; }
            get { return _jurid; }
        }
        /// <summary>
        /// 权限名称
        /// </summary>
        public string JurName
        {
            set { _jurname = value; }
            get { return _jurname; }
        }
        /// <summary>
        /// 菜单ID
        /// </summary>
        public int MenuID
        {
            set { _menuid = value; }
            get { return _menuid; }
        }
        /// <summary>
        /// 权限类型101：菜单522：界面控件333：单据控件其他：模块ID
        /// </summary>
        public int JurTypeID
        {
            set { _jurtypeid = value; }
            get { return _jurtypeid; }
        }
    }
}
