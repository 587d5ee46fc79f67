using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 单据页面，按单据类型名取得
    /// </summary>
    public interface IBillCs
    {
        /// <summary>
        /// 批量过账
        /// </summary>
        IResultData BatchPostBill(long BillNo);
    }
}
