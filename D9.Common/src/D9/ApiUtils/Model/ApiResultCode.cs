namespace D9.ApiUtils.Model
{
    /// <summary>
    /// 接口错误码
    /// </summary>
    public enum ApiResultCode
    {
        /// <summary>系统错误</summary>
        SystemException = 1,
        /// <summary>处理异常</summary>
        Exception = 2,
        /// <summary>没有请求参数或必填参数为空</summary>
        NotRequestParam = 10,
        /// <summary>缺少参数</summary>
        ParameterMissing = 11,
        /// <summary>参数为空</summary>
        ParameterError = 12,
        /// <summary>参数值无效</summary>
        ParameterInvalid = 13,
        /// <summary>签名错误</summary>
        SignError = 20,
        /// <summary>不支持的方法</summary>
        ServiceNotSuppored = 30
    }
}
