/*
 * Checks DogVerification when no licence file exists: the software counts as a trial, no licence
 * card loads, and an account never verified online is expired.
 */
using System;
using System.IO;
using D9.BLL;
using D9.DogHelper;
using D9.Interface.Model;
using Xunit;

namespace D9.Tests.BLL
{
    public class DogVerificationTests
    {
        [Fact]
        public void WithoutLicenceFileTheSoftwareIsATrial()
        {
            // Every test here depends on liseceFile being absent; this assertion makes that
            // precondition explicit.
            Assert.False(File.Exists(DogVerification.liseceFile));

            Assert.True(new DogVerification().CheckLiseceTryOut());
            Assert.Contains("试用版", DogVerification.MainMessage);
        }

        [Fact]
        public void WithoutLicenceFileNoLicenceCardIsLoaded()
        {
            IResultData result = new ResultData { IsSuccess = true };

            Assert.False(new DogVerification().GetLocaltionDog(result));
            Assert.False(result.IsSuccess);
            // On failure the result is switched to unsuccessful and the message is put in
            // CustomData.
            Assert.Equal("注册信息读取失败，请重试。多次失败请重新注册！", result.CustomData);
        }

        [Fact]
        public void AccountNeverVerifiedOnlineCountsAsExpired()
        {
            var account = new DogAccount { AccountName = "ZT-never-verified" };

            Assert.True(new DogVerification().IsExpiration(new ResultData(), account));
        }
    }
}
