using System;

namespace D9.Model.BaseInfo
{
    /// <summary>
    ///  描述：基本资料操作记录模型实体
    /// 创建时间：2013-11-19
    /// </summary>
    public class BaseOperatedRecordModel : Interface.Model.IModel
    {
        /// <summary>
        /// 操作对象是否父类
        /// </summary>
        public int IfParentClass { get; set; }

        /// <summary>
        /// 基本资料ID
        /// </summary>
        public int BaseInfoID { get; set; }

        /// <summary>
        /// 基本资料类型
        /// </summary>
        public string BaseType { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public string OperateType { get; set; }

        /// <summary>
        /// 上次更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

    }
}
