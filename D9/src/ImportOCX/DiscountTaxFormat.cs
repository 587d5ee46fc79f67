/*
 * The values are not in declaration order: None is 3 and Both is 4.
 */
namespace D9.ImportOCX
{
    public enum DiscountTaxFormat
    {
        None = 3,
        DiscountOnly = 2,
        TaxOnly = 1,
        Both = 4

    }
}
