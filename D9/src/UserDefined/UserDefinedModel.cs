namespace D9.UserDefined
{
    /// <summary>
    /// DefinedType 0 builds an edit control and 1 or 2 a column. DataType 0 is text, or a drop-down
    /// when DropDownItems holds '※'-separated items; 1 is number and 2 is date. Other values build
    /// nothing.
    /// </summary>
    public class UserDefinedModel
    {
        /// <summary>
        /// 精力表中的ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 定义ID
        /// </summary>
        public int DefinedID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string DefinedDataField { get; set; }
        /// <summary>
        /// 定义类型
        /// </summary>
        public int DefinedType { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataType { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string DefinedName { get; set; }
        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 显示
        /// </summary>
        public bool IsShow { get; set; }
        /// <summary>
        /// 必填
        /// </summary>
        public bool IsRequired { get; set; }
        /// <summary>
        /// 下拉选项
        /// </summary>
        public string DropDownItems { get; set; }
        /// <summary>
        /// 公式扩展名
        /// </summary>
        public string ColumnName { get; set; }
    }
}
