using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 条码规则字段
    /// </summary>
    public class BarcodeRuleInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 截取规则左侧位置
        /// </summary>
        public int SeqStart { get; set; }

        /// <summary>
        /// 截取规则右侧位置
        /// </summary>
        public int? SeqEnd { get; set; }

        /// <summary>
        /// 前置字段ID
        /// </summary>
        public int FieldID { get; set; }
    }
}
