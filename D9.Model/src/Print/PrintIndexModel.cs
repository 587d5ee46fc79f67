namespace D9.Model.Print
{
    /// <summary>
    /// 批量打印的表头（打印过程的第一个结果集的一行）
    /// </summary>
    public abstract class PrintIndexModel : PrintRowModel
    {
        /// <summary>
        /// 单据编号，明细以 IBillNo 对应
        /// </summary>
        public int BillNo
        {
            get { return GetInt("BillNo"); }
            set { this["BillNo"] = value; }
        }
    }
}
