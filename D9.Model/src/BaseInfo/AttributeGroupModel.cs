/*
 * Carries one attribute group: a PptGroupID, a name, a remark and a type (the three strings start
 * empty), and a modifyFlag that starts false.
 */
using System;
using System.Collections.Generic;

namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：商品属性组
    /// 创建时间：2013-11-19
    /// </summary>
    public class AttributeGroupModel : Interface.Model.IModel 
    {
        public int PptGroupID;
        public string GroupName = string.Empty;
        public string RemarkGroup = string.Empty;
        public string Type = string.Empty;
        public bool modifyFlag=false;
        /// <summary>
        /// Nothing here creates this list, so it is null until a caller assigns it.
        /// </summary>
        public System.Collections.IList GroupList;
   
    }
}
