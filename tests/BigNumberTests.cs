/*
 * Checks UnityBigInteger from the outside: parsing plain digits, exponent notation and the short
 * form with letter suffixes, printing the short form, arithmetic and comparison against ints and
 * doubles, and Pow. Values are read only through ToString, Short and the operators, and one test
 * sets nothing but cachedString to see that reads still follow it.
 */
using System;
using System.Globalization;
using Numerics;
using Xunit;

namespace Tests
{
    public class BigNumberTests
    {
        /// <summary>
        /// Appends the given count of zeros, so Digits("1", 3) is "1000"; the short-form cases use
        /// it to reach values like 10^2043.
        /// </summary>
        static string Digits(string lead, int zeros)
        {
            return lead + new string('0', zeros);
        }

        /// <summary>
        /// Fractions are dropped toward zero ("-0.5" gives "0"), exponents are written out in full,
        /// and a suffix scales the mantissa: K is 10^3 and aa is 10^15, so "2.5aa" is
        /// 2500000000000000.
        /// </summary>
        [Theory]
        [InlineData("123456789012345678901234567890", "123456789012345678901234567890")]
        [InlineData("-42", "-42")]
        [InlineData("22200.000000000004", "22200")]
        [InlineData("-0.5", "0")]
        [InlineData("1.2345678901234568E+20", "123456789012345680000")]
        [InlineData("1E-05", "0")]
        [InlineData("1.00K", "1000")]
        [InlineData("2.5aa", "2500000000000000")]
        public void ParsesDigitsExponentsAndShortForm(string text, string digits)
        {
            Assert.Equal(digits, new UnityBigInteger(text).ToString);
        }

        /// <summary>
        /// Three significant digits go before a suffix that steps by factors of 1000: 12345 reads
        /// "12.3K", 123456789 reads "123M", 1 with 2040 zeros is "1.00zz", and three more zeros
        /// roll over to "1.00aaa".
        /// </summary>
        [Theory]
        [InlineData("999", 0, "999")]
        [InlineData("1", 3, "1.00K")]
        [InlineData("12345", 0, "12.3K")]
        [InlineData("123456789", 0, "123M")]
        [InlineData("-25", 15, "-25.0aa")]
        [InlineData("1", 2040, "1.00zz")]
        [InlineData("1", 2043, "1.00aaa")]
        public void ShortFormRoundTrips(string lead, int zeros, string shortForm)
        {
            Assert.Equal(shortForm, new UnityBigInteger(Digits(lead, zeros)).Short);
            Assert.Equal(shortForm, new UnityBigInteger(shortForm).Short);
        }

        [Fact]
        public void ArithmeticAndComparison()
        {
            // 10^20 has 21 digits; dividing it by 3 truncates to twenty 3s, and subtracting 3
            // borrows down to nineteen 9s then 7.
            var big = new UnityBigInteger(Digits("1", 20));
            UnityBigInteger three = 3;

            Assert.Equal(Digits("1", 19) + "3", (big + three).ToString);
            Assert.Equal(new string('9', 19) + "7", (big - three).ToString);
            Assert.Equal(Digits("3", 20), (big * three).ToString);
            Assert.Equal(new string('3', 20), (big / three).ToString);
            Assert.Equal("-3", (-three).ToString);
            Assert.Equal(21, (int)big.Length());
            Assert.True(big > three && three < big && three <= 3 && three >= 3 && big != three);
            Assert.True(big - big == 0 && three != 4 && three > 2 && three < 4);
            Assert.False(three == big || three > big || big <= 3);
        }

        /// <summary>
        /// 250 x 1.23456 is 308.64 and prints "308", so the integer result is cut, not rounded.
        /// </summary>
        [Theory]
        [InlineData("250", '*', 1.23456, "308")]
        [InlineData("100", '*', -1.5, "-150")]
        [InlineData("1", '*', 1e12, "1000000000000")]
        [InlineData("100", '/', 2.5, "40")]
        [InlineData("1000000000000000000000000000000", '/', 1e12, "1000000000000000000")]
        public void DoubleOperatorsKeepFourDecimals(string left, char op, double right, string result)
        {
            // The same in a culture writing "," for the point and U+2212 for minus.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NegativeSign = "\u2212";
            // The culture belongs to the thread, so the finally puts the saved one back for the
            // tests that run after this one.
            var saved = CultureInfo.CurrentCulture;
            try
            {
                foreach (var culture in new[] { CultureInfo.InvariantCulture, comma })
                {
                    CultureInfo.CurrentCulture = culture;
                    var value = new UnityBigInteger(left);
                    // Both passes must print the same digits, so the result can't depend on how
                    // the current culture writes a double.
                    Assert.Equal(result, (op == '*' ? value * right : value / right).ToString);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void PowAndReadsFollowTheValue()
        {
            var three = new UnityBigInteger(3);
            Assert.Equal("27", three.Pow(3).ToString);
            // Pow returns a new value and leaves the receiver at 3.
            Assert.Equal("3", three.ToString);
            Assert.Equal("2", new UnityBigInteger(2).Pow(1).ToString);
            Assert.True(new UnityBigInteger(5).Pow(0) == 1);

            // As restored by the serializer or edited in the inspector: only the string is set.
            var restored = new UnityBigInteger { cachedString = "1500" };
            // Both reads come from the string alone: 1500 shortens to "1.50K" and squares to
            // 2250000.
            Assert.Equal("1.50K", restored.Short);
            Assert.Equal("2250000", restored.Pow(2).ToString);
        }
    }
}
