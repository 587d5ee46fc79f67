using System;

namespace D9.Interface.Model
{
    /// <summary>
    /// 业务操作的返回结果：Data、CustomData 为 object
    /// </summary>
    public interface IResultData : IResultData<object, object>
    {
    }

    /// <summary>
    /// 业务操作的返回结果
    /// </summary>
    /// <typeparam name="TData">返回数据的类型</typeparam>
    /// <typeparam name="TCustom">自定义数据（多为提示信息）的类型</typeparam>
    public interface IResultData<TData, TCustom>
    {
        /// <summary>
        /// 执行中捕获的异常
        /// </summary>
        Exception ExResult { get; set; }

        /// <summary>
        /// 自定义数据，失败时多为提示信息
        /// </summary>
        TCustom CustomData { get; set; }

        /// <summary>
        /// 是否执行成功
        /// </summary>
        bool IsSuccess { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        TData Data { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        int ErrorCode { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        string Msg { get; set; }
    }
}
