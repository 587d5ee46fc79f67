using D9.Model;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 单据多仓库设置
    /// </summary>
    public class BillMultiWhsSetModel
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
        /// 是否使用多仓库
        /// </summary>
        public int IsUseMultiWhs { get; set; }

    }
}
