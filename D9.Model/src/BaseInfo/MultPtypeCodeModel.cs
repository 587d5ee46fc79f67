/*
 * Pairs a BTypeID with a GoodsID and the GoodsNO kept for that pair; both ids start at zero.
 */
namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：客户商品对应编码
    /// 创建时间：2014-04-9
    /// </summary>
    public class MultPtypeCodeModel : Interface.Model.IModel
    {
        public int BTypeID = default(int);

        public int GoodsID = default(int);

        public string GoodsNO = string.Empty;

    }
}
