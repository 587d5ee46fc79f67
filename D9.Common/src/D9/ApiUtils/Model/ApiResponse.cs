namespace D9.ApiUtils.Model
{
    /// <summary>
    /// 接口应答：code 为 0 表示成功，msg 为结果或错误说明
    /// </summary>
    public class ApiResponse
    {
        public int code { get; set; }

        public string msg { get; set; }
    }
}
