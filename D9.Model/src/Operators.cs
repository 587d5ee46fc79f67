namespace D9.Model
{
    /// <summary>
    /// 运算符
    /// </summary>
    public enum Operators
    {
        /// <summary>
        /// 加
        /// </summary>
        [EnumDescription("+","加")]
        Add = 0,

        /// <summary>
        /// 减
        /// </summary>
        [EnumDescription("-","减")]
        Minus = 1,

        /// <summary>
        /// 乘
        /// </summary>
        [EnumDescription("*", "乘")]
        Multiply = 2,

        /// <summary>
        /// 除
        /// </summary>
        [EnumDescription("/", "除")]
        Except = 3
    }
}
