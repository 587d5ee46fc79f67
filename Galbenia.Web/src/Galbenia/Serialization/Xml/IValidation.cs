namespace Galbenia.Serialization.Xml
{
    /// <summary>
    /// 反序列化出的对象实现此接口时，读完它的元素后由 <see cref="XmlSerializer"/> 调用
    /// <see cref="Validate"/> 检查其内容。
    /// </summary>
    public interface IValidation
    {
        void Validate(ValidationHelper helper);
    }
}
