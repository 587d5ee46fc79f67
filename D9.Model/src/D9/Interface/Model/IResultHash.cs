using Galbenia.Web.Script;

namespace D9.Interface.Model
{
    /// <summary>
    /// 业务操作的返回结果：Data 为 IHashObject，CustomData 为文本
    /// </summary>
    public interface IResultHash : IResultData<IHashObject, string>
    {
    }
}
