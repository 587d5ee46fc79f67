/*
 * Gives typed access to one print detail row. Each property reads and writes one named key of the
 * PrintRowModel indexer, with integers read through GetInt and text through GetString.
 */
namespace D9.Model.Print
{
    /// <summary>
    /// 批量打印的明细（打印过程的第二个结果集的一行）
    /// </summary>
    public abstract class PrintDetailModel : PrintRowModel
    {
        /// <summary>
        /// 明细行ID（序列号的 BillDID）
        /// </summary>
        public int DId
        {
            // The key string is the name stored in the row; renaming the property does not change
            // which key it reads or writes.
            get { return GetInt("DId"); }
            set { this["DId"] = value; }
        }

        /// <summary>
        /// 所属单据编号（表头的 BillNo）
        /// </summary>
        public int IBillNo
        {
            get { return GetInt("IBillNo"); }
            set { this["IBillNo"] = value; }
        }

        /// <summary>
        /// 本行的序列号个数
        /// </summary>
        public int SNQty
        {
            get { return GetInt("SNQty"); }
            set { this["SNQty"] = value; }
        }

        /// <summary>
        /// 本行的序列号，以空格分隔
        /// </summary>
        public string Serials
        {
            get { return GetString("Serials"); }
            set { this["Serials"] = value; }
        }
    }
}
