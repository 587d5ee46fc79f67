using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 单据编码设置
    /// </summary>
    public class BillCodeSetModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillTypeID { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 编码类型
        /// </summary>
        public int BillCodeRule { get; set; }

        /// <summary>
        /// 是否允许修改 0 ：否 1：是
        /// </summary>
        public int IsAllowModify { get; set; }

        /// <summary>
        /// 生成编码类型(0：否 1：是)
        /// </summary>
        public int GenerateRule { get; set; }
    }
}
