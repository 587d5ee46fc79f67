using D9.Interface.Model;

namespace D9.Model.OpeningData
{
    /// <summary>
    /// 期初往来帐的数据模型
    /// </summary>
    public class OpeningArapModel : IModel
    {
        /// <summary>
        /// 往来帐ID
        /// </summary>
        public int ARAPID;

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int BTypeID;

        /// <summary>
        /// 期初金额
        /// </summary>
        public decimal QcAR;

        /// <summary>
        /// 期初金额
        /// </summary>
        public decimal QcAP;

        /// <summary>
        /// 往来余额
        /// </summary>
        public decimal QcBR;

        /// <summary>
        /// 往来余额
        /// </summary>
        public decimal QcBP;

    }
}
