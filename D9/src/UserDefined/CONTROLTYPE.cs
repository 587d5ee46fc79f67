namespace D9.UserDefined
{
    /// <summary>
    /// 自定义字段的定义类型（UserDefinedModel.DefinedType）。
    /// 0 的字段建成编辑控件（带标签，见 BillDefinedControl.CreateControl），其他类型建成明细列（带标题）。
    /// </summary>
    public static class CONTROLTYPE
    {
        /// <summary>
        /// 编辑控件（文本框等）
        /// </summary>
        public const int TEXTBOX = 0;
    }
}
