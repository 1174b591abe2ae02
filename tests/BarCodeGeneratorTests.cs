/*
 * Checks that GenerateBarCode turns 1 and 10 into the expected bar code font strings, including
 * their check digits.
 */
using Xunit;

namespace WordWork.Tests
{
    public class BarCodeGeneratorTests
    {
        /// <summary>
        /// 29 0000000001 и КС 8; 29 0000000010 - сумма кратна 10, КС 0
        /// </summary>
        [Theory]
        [InlineData(1, "#|90@@0@|PPPPQx")]
        [InlineData(10, "#|90@@0@|PPPQPp")]
        public void GenerateBarCode_MakesFontStringWithCheckDigit(int _code, string _expected)
        {
            Assert.Equal(_expected, BarCodeGenerator.GenerateBarCode(_code));
        }
    }
}
