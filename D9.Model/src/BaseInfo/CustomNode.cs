namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：分类维护ztree节点定义
    /// 创建时间：2013-11-15
    /// </summary>
    public class CustomNode : Interface.Model.IModel 
    {
        /// <summary>
        /// zTree定义，节点名字
        /// </summary>
        public string _text { get; set; }

        /// <summary>
        /// zTree定义，节点属性
        /// </summary>
        public CustomNodeData _data { get; set; }        
    }
}
