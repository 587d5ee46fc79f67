/*
 * Checks ConfigData's two helpers: which table a ConfigKey's setting is read from, and how a
 * stored string is converted to a typed setting, falling back to the given default.
 */
using D9.BLL.SysSet;
using D9.Model;
using Xunit;

namespace D9.Tests.BLL
{
    public class ConfigDataTests
    {
        [Fact]
        public void SettingIsReadFromTheTableItsKeyNamesAndSysCfgOtherwise()
        {
            Assert.Equal("SS_Company", ConfigData.TableOf(ConfigKey.CompanyName));
            Assert.Equal("SS_SysCfg", ConfigData.TableOf(ConfigKey.IsNegative));
            Assert.Equal("SS_SysCfg", ConfigData.TableOf(ConfigKey.None));
        }

        [Fact]
        public void StoredFlagsAndNumbersConvertAndBadValuesGiveTheDefault()
        {
            Assert.True(ConfigData.ConvertValue("1", false));
            Assert.False(ConfigData.ConvertValue("0", true));
            Assert.True(ConfigData.ConvertValue("True", false));
            // Surrounding spaces are accepted: " 2 " gives 2.
            Assert.Equal(2, ConfigData.ConvertValue<int>(" 2 ", 0));
            // "2s" does not convert, so the default 7 is returned.
            Assert.Equal(7, ConfigData.ConvertValue<int>("2s", 7));
            Assert.Equal(7, ConfigData.ConvertValue<int>("", 7));
        }
    }
}
