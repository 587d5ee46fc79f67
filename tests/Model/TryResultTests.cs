/*
 * Checks how TryResult.Action turns a delegate's outcome into an IResultInfo. A returned result
 * passes through unchanged, and a TipInfoException gives its code and message. An
 * ErrorInfoException adds its ExceptionID to the message. Any other exception gives -10006, with
 * its message after a fixed prefix. The constructor registers ModelRegistry with StructureMap
 * before each test.
 */
using System;
using D9.Model;
using D9.Model.CustomException;
using StructureMap;
using Xunit;

namespace D9.Tests.Model
{
    public class TryResultTests
    {
        public TryResultTests()
        {
            // The application registers ModelRegistry through its scan of "D9.Model".
            ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
        }

        [Fact]
        public void SuccessReturnsTheDelegatesOwnResult()
        {
            IResultInfo result = TryResult.Action(() => new ResultInfo { Code = 7, Msg = "ok", Data = 42 });

            Assert.Equal(7, result.Code);
            Assert.Equal(42, result.Data);
        }

        [Fact]
        public void TipGivesItsCodeAndMessageWithoutAnId()
        {
            IResultInfo result = TryResult.Action(() => { throw new TipInfoException(3, "库存不足"); });

            Assert.Equal(3, result.Code);
            Assert.Equal("库存不足", result.Msg);
        }

        [Fact]
        public void ErrorMessageCarriesTheExceptionIdForTheLog()
        {
            var error = new ErrorInfoException(-5, "保存失败");

            IResultInfo result = TryResult.Action(() => { throw error; });

            Assert.Equal(-5, result.Code);
            // The message is the exception's text, then ",SourceID:" and the exception's ID, so
            // the shown error can be matched to its logged entry.
            Assert.Equal("保存失败,SourceID:" + error.ExceptionID, result.Msg);
        }

        [Fact]
        public void OtherExceptionsMapToTheInternalErrorCode()
        {
            IResultInfo result = TryResult.Action(() => { throw new InvalidOperationException("boom"); });

            Assert.Equal(-10006, result.Code);
            // Only the exception's message follows the prefix, not its type name, even though the
            // prefix names the exception type.
            Assert.Equal("应用程序内部异常！异常类型：boom", result.Msg);
        }
    }
}
