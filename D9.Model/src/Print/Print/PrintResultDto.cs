using System.Collections.Generic;

namespace D9.Model.Print.Print
{
    /// <summary>
    /// 批量打印的结果：单据名称和每张单据（表头及其明细）
    /// </summary>
    public class PrintResultDto
    {
        /// <summary>
        /// 单据名称（打印标题）
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 按表头顺序的单据
        /// </summary>
        public List<PrintBillDto> Bills { get; set; }
    }
}
