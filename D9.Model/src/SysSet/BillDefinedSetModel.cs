using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 单据自定义属性
    /// </summary>
    public class BillDefinedSetModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 字段类型 bc:表示表头 bd:表示表尾 bp:表示商品页签
        /// </summary>
        public int DefinedType { get; set; }

        /// <summary>
        /// 字段名称
        /// </summary>
        public string DefinedName { get; set; }

        /// <summary>
        /// 字段别名
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool IsRequired { get; set; }

       /// <summary>
       /// 下拉列表中的项集合
       /// </summary>
        public string DropDownItems { get; set; }

       
    }
}
