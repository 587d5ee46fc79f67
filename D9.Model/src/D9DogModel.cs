using System;
using Galbenia;
using D9.Interface.Model;
using D9.DogHelper;
using D9.Interface;

namespace D9.Model
{
    /// <summary>
    /// LastWriteTime and VerifyTime start at DateTime.MinValue and IsFirst at true, so any real
    /// time compares as later than a new instance's values.
    /// </summary>
    public class D9DogModel
    {
        /// <summary>
        /// 加密狗数据
        /// </summary>
        public RegistResultModel dogdata;

        /// <summary>
        /// 加密狗文件最后修改日期
        /// </summary>
        public DateTime LastWriteTime = DateTime.MinValue;

        /// <summary>
        /// 加密狗最后一次验证时间
        /// </summary>
        public DateTime VerifyTime = DateTime.MinValue;

        /// <summary>
        /// 首次读取
        /// </summary>
        public bool IsFirst = true;

        public string MainMessage = "";

    }
}
