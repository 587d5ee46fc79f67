/*
 * Checks EnumDescription lookups over the descriptions of enum members. Text, caption and rank are
 * looked up by member value, not declaration order. A member without a description gives empty
 * text and a null field. Display text can be mapped back to a value. ConfigManagerModel takes its
 * table name from the description of its key.
 */
using D9.Model;
using D9.Model.Bill;
using Xunit;

namespace D9.Tests.Model
{
    public class EnumDescriptionTests
    {
        [Fact]
        public void ConfigEntryReadsItsTableFromTheKeyDescription()
        {
            var cfg = new ConfigManagerModel { CfgName = ConfigKey.CompanyName, CfgValue = "x" };

            // SsTableName is derived from CfgName; the description of CompanyName names
            // SS_Company.
            Assert.Equal("SS_Company", cfg.SsTableName);
        }

        [Fact]
        public void LooksUpByValueNotByDeclarationOrder()
        {
            // AssemblyBill (310) is declared before MinusStockBill (305).
            Assert.Equal("CZ", EnumDescription.GetFieldText(BillType.AssemblyBill));
            Assert.Equal("报损单", EnumDescription.GetFieldCaption(BillType.MinusStockBill));
            // EnumRank carries the member's numeric value, 305 here.
            Assert.Equal(305, EnumDescription.GetField(BillType.MinusStockBill).EnumRank);
        }

        [Fact]
        public void MemberWithoutDescriptionGivesEmptyTextAndNoField()
        {
            Assert.Null(EnumDescription.GetField(PricePreset.None));
            Assert.Equal(string.Empty, EnumDescription.GetFieldText(PricePreset.None));
            Assert.Equal(string.Empty, EnumDescription.GetFieldCaption(PricePreset.None));
        }

        [Fact]
        public void FindsTheValueByDisplayTextAndNullForUnknownText()
        {
            Assert.Equal(BillType.SaleBackBill, (BillType)EnumDescription.GetField("XT", typeof(BillType)).EnumValue);
            // Text that no member has gives null rather than an exception.
            Assert.Null(EnumDescription.GetField("??", typeof(BillType)));
        }
    }
}
