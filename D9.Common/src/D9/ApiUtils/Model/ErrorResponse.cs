/*
 * Same code and msg as ApiResponse, plus a numeric Status.
 */
namespace D9.ApiUtils.Model
{
    /// <summary>
    /// 接口应答，带处理状态（ResultEnumType）
    /// </summary>
    public class ErrorResponse : ApiResponse
    {
        /// <summary>
        /// Stored as an int rather than as ResultEnumType.
        /// </summary>
        public int Status { get; set; }
    }
}
