/*
 * Pairs a PricePreset value with its display name, without logic.
 */
using D9.Interface.Model;

namespace D9.Model
{
    /// <summary>
    /// 商品价格名称
    /// </summary>
    public class PriceNameModel : IModel
    {
        public PricePreset PriceID { get; set; }

        public string PriceName { get; set; }
    }
}
