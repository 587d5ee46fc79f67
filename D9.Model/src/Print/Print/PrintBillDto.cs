using System.Collections.Generic;

namespace D9.Model.Print.Print
{
    /// <summary>
    /// 批量打印中的一张单据
    /// </summary>
    public class PrintBillDto
    {
        /// <summary>
        /// 表头
        /// </summary>
        public object Index { get; set; }

        /// <summary>
        /// 属于这张单据的明细，按原顺序
        /// </summary>
        public List<object> Details { get; set; }
    }
}
