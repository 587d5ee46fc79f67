/*
 * Checks that ValidationManager enforces MinLength(3) on MinLengthForm.Code on the server.
 */
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    public class MinLengthForm
    {
        [MinLength(3)]
        public string Code { get; set; }
    }

    public class ValidatorAttributeTests
    {
        [Fact]
        public void MinLength_OnTheServer_ComparesTheLengthOfTheText()
        {
            // "ab" has 2 characters, below 3, and fails; "abcd" has 4 and passes.
            Assert.False(ValidationManager.Validate(typeof(MinLengthForm), new MinLengthForm { Code = "ab" }).IsValid);
            Assert.True(ValidationManager.Validate(typeof(MinLengthForm), new MinLengthForm { Code = "abcd" }).IsValid);
        }
    }
}
