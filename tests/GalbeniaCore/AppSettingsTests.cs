/*
 * Reads keys under Test. in tests/App.config through AppSettings. GetInt falls back to its default
 * only for a missing or blank value, GetInt with no default rejects a non-integer, and GetBool
 * reads 0 as false.
 */
using System.Configuration;
using Galbenia.Configuration;
using Xunit;

namespace D9.Tests.GalbeniaCore
{
    /// <summary>
    /// Reads the test settings of tests/App.config.
    /// </summary>
    public class AppSettingsTests
    {
        [Fact]
        public void GetInt_UsesTheDefaultOnlyWhenTheSettingIsMissingOrBlank()
        {
            // Test.BlankCount is blank, so the default 1 comes back; Test.ZeroCount holds 0, which
            // is returned instead of the default.
            Assert.Equal(1, AppSettings.GetInt("Test.BlankCount", 1));
            Assert.Equal(600, AppSettings.GetInt("Test.NoSuchSetting", 600));
            Assert.Equal(0, AppSettings.GetInt("Test.ZeroCount", 1));
        }

        [Fact]
        public void GetInt_RejectsAValueThatIsNotAnInteger()
        {
            Assert.Throws<ConfigurationErrorsException>(() => AppSettings.GetInt("Test.BadDelay"));
        }

        [Fact]
        public void GetBool_ReadsTrueFalseAndOneZero()
        {
            Assert.True(AppSettings.GetBool("Test.TrueFlag"));
            Assert.False(AppSettings.GetBool("Test.ZeroFlag", true));
            Assert.Null(AppSettings.GetString("Test.NoSuchSetting"));
        }
    }
}
