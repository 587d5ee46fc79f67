using System;

namespace D9.Common
{
    /// <summary>
    /// 公用Main设置，用于设置需要在Main刷新的业务组件
    /// </summary>
    public class CommonMain
    {
        /// <summary>
        /// 重载Main页面的业务组件类型
        /// </summary>
        public static Type RefreshMainType { get;set; }

        /// <summary>
        /// 初始化方法
        /// </summary>
        public static void RefreshMainInitialize()
        {
        }
    }
}
