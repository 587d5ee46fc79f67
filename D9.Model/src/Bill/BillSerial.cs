namespace D9.Model.Bill
{
    /// <summary>
    /// 单据序列号
    /// </summary>
    public class BillSerial
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark = string.Empty;

    }
}
