namespace Galbenia.Expressions
{
    /// <summary>
    /// 自己提供属性值的对象：表达式 a.b 在 a 实现此接口时取 a.GetValue("b")，不用反射。
    /// </summary>
    public interface IPropertyGetter
    {
        object GetValue(string name);
    }
}
