namespace D9.Interface.Model
{
    /// <summary>
    /// 实体模型标记接口：业务层、数据层以它约束所操作的实体类型
    /// </summary>
    public interface IModel
    {
    }
}
