namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：分类维护ztree列表查询
    /// 创建时间：2013-11-14
    /// </summary>
    public class CustomNodeData : Interface.Model.IModel 
    {
        /// <summary>
        /// 分类类别ID
        /// </summary>
        public long typeid { get; set; }

        /// <summary>
        /// 分类编号
        /// </summary>
        public string typecode { get; set; }

        /// <summary>
        /// 级次
        /// </summary>       
        public int lvl { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public long parid { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string typename { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// 子节点个数
        /// </summary>
        public int sonnum { get; set; }

        /// <summary>
        /// 是否系统类型
        /// </summary>
        public bool stt { get; set; }

        /// <summary>
        /// 节点是否有子节点
        /// </summary>
        public bool haschild { get; set; }

        /// <summary>
        /// 节点CheckBox状态
        /// </summary>
        public int checkState { get; set; }

        /// <summary>
        /// Has no summary comment; it is an int that starts at zero.
        /// </summary>
        public int LimitTag { get; set; }
    }
}
