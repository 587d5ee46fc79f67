/*
 * Status values: 0 means failed and 1 means success.
 */
namespace D9.ApiUtils.Model
{
    /// <summary>
    /// 接口处理状态
    /// </summary>
    public enum ResultEnumType
    {
        Failed = 0,
        Success = 1
    }
}
