namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 业务异常：抛给客户端时，除消息外还带回 ReturnValue。
    /// </summary>
    public interface ICustomException
    {
        object ReturnValue { get; }
    }
}
