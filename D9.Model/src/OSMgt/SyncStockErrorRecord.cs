using System;

namespace D9.Model.OSMgt
{
    /// <summary>
    /// 同步库存失败记录
    /// </summary>
    public class SyncStockErrorRecord
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID = 0;
        /// <summary>
        /// 商控分类ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商控分类2ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg = String.Empty;

    }
}
