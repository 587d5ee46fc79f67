using System;

namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：树形分类
    /// 创建时间：2013-11-14
    /// </summary>
    public class TreeNodeManageModel : Interface.Model.IModel 
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Typeid { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public int Parid { get; set; }

        /// <summary>
        /// 客户、商品、客户分类
        /// </summary>
        public string BaseType { get; set; }

        /// <summary>
        /// 分类编号
        /// </summary>
        public string TypeCode { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        public int Leveal { get; set; }
    }
}
