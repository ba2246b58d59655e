/*
 * A signed integer of any size; System.Numerics.BigInteger does the arithmetic inside. It reads plain
 * digits, where a decimal part is cut off and exponent forms such as "1E+20" (as double.ToString gives
 * them, in the current culture too) are expanded, and the short form that Short writes: three
 * significant digits and a suffix per power of a thousand, K, M, B, T, then aa, ab, ... zz, aaa, ...
 * cachedString holds the text the value was read from or last written to by UpdateCachedString;
 * results of arithmetic start without one. ToString always gives plain digits.
 */
using System;
using System.Globalization;
using System.Text;

namespace Numerics
{
    public struct BigInteger
    {
        /// <summary>
        /// Suffixes of the first powers of a thousand; index 0 is the plain number.
        /// </summary>
        static readonly string[] namedSuffixes = { "", "K", "M", "B", "T" };
        const int Letters = 26;

        public string cachedString;
        System.Numerics.BigInteger value;

        //Constructors:
        public BigInteger(string digits)
        {
            cachedString = digits;
            value = Parse(digits);
        }
        BigInteger(System.Numerics.BigInteger val)
        {
            // No text yet; UpdateCachedString writes one.
            cachedString = null;
            value = val;
        }
        //End Constructors


        //Text:
        public void UpgradeDigits()
        {
            // Reloads the value from cachedString, as after the string was set from outside.
            value = Parse(cachedString);
        }
        public string UpdateCachedString()
        {
            cachedString = ToString();
            return cachedString;
        }
        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
        public string Short()
        {
            // Below a thousand the number is shown plainly. Above, the first three digits are kept
            // (cut, not rounded) with the point placed by the power of a thousand: 1000 gives
            // "1.00K", 12345 gives "12.3K" and 123456 gives "123K".
            System.Numerics.BigInteger magnitude = System.Numerics.BigInteger.Abs(value);
            if (magnitude < 1000)
                return ToString();

            string digits = magnitude.ToString(CultureInfo.InvariantCulture);
            int group = (digits.Length - 1) / 3;
            int whole = digits.Length - group * 3;
            string mantissa = whole == 3
                ? digits.Substring(0, 3)
                : digits.Substring(0, whole) + "." + digits.Substring(whole, 3 - whole);
            return (value.Sign < 0 ? "-" : "") + mantissa + Suffix(group);
        }
        //End Text


        //Parsing
        static string Suffix(int group)
        {
            if (group < namedSuffixes.Length)
                return namedSuffixes[group];

            // Letter suffixes run through all two-letter strings aa..zz, then all three-letter
            // strings aaa..zzz and so on, so any power of a thousand has one.
            long index = group - namedSuffixes.Length;
            int length = 2;
            long count = Letters * Letters;
            while (index >= count)
            {
                index -= count;
                count *= Letters;
                length++;
            }
            char[] letters = new char[length];
            for (int i = length - 1; i >= 0; i--)
            {
                letters[i] = (char)('a' + index % Letters);
                index /= Letters;
            }
            return new string(letters);
        }
        static int SuffixGroup(string suffix)
        {
            for (int group = 1; group < namedSuffixes.Length; group++)
                if (suffix == namedSuffixes[group])
                    return group;

            if (suffix.Length < 2)
                throw new FormatException("Unknown suffix: " + suffix);
            long index = namedSuffixes.Length;
            long count = Letters * Letters;
            for (int length = 2; length < suffix.Length; length++)
            {
                index += count;
                count *= Letters;
                if (index > int.MaxValue)
                    throw new FormatException("Suffix too long: " + suffix);
            }
            long offset = 0;
            foreach (char c in suffix)
            {
                if (c < 'a' || c > 'z')
                    throw new FormatException("Unknown suffix: " + suffix);
                offset = offset * Letters + (c - 'a');
            }
            if (index + offset > int.MaxValue)
                throw new FormatException("Suffix too long: " + suffix);
            return (int)(index + offset);
        }
        static System.Numerics.BigInteger Parse(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
            string s = text.Trim();
            int pos = 0;
            bool negative = ReadSign(s, ref pos, format);

            StringBuilder digits = new StringBuilder();
            ReadDigits(s, ref pos, digits);
            int fraction = 0;
            int separator = SeparatorLength(s, pos, format);
            if (separator > 0)
            {
                pos += separator;
                fraction = ReadDigits(s, ref pos, digits);
            }
            if (digits.Length == 0)
                throw new FormatException("Not a number: " + text);

            // The number is digits * 10^scale, cut toward zero.
            long scale = -fraction;
            if (pos < s.Length && (s[pos] == 'E' || s[pos] == 'e') && IsExponent(s, pos + 1, format))
            {
                pos++;
                bool negativeExponent = ReadSign(s, ref pos, format);
                StringBuilder exponent = new StringBuilder();
                ReadDigits(s, ref pos, exponent);
                int power;
                if (!int.TryParse(exponent.ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out power))
                    throw new FormatException("Exponent out of range: " + text);
                scale += negativeExponent ? -power : power;
            }
            else if (pos < s.Length)
            {
                scale += 3L * SuffixGroup(s.Substring(pos));
                pos = s.Length;
            }
            if (pos != s.Length)
                throw new FormatException("Not a number: " + text);

            System.Numerics.BigInteger result = System.Numerics.BigInteger.Parse(digits.ToString(), NumberStyles.None, CultureInfo.InvariantCulture);
            if (scale > int.MaxValue)
                throw new FormatException("Number too large: " + text);
            if (scale > 0)
                result *= System.Numerics.BigInteger.Pow(10, (int)scale);
            else if (-scale > digits.Length)
                result = 0;
            else if (scale < 0)
                result /= System.Numerics.BigInteger.Pow(10, (int)-scale);
            return negative ? -result : result;
        }
        static bool ReadSign(string s, ref int pos, NumberFormatInfo format)
        {
            // Accepts the ASCII signs, the minus sign U+2212 and the current culture's signs.
            if (pos >= s.Length)
                return false;
            if (s[pos] == '-' || s[pos] == '\u2212')
            {
                pos++;
                return true;
            }
            if (s[pos] == '+')
            {
                pos++;
                return false;
            }
            if (format.NegativeSign.Length > 0 && string.CompareOrdinal(s, pos, format.NegativeSign, 0, format.NegativeSign.Length) == 0)
            {
                pos += format.NegativeSign.Length;
                return true;
            }
            if (format.PositiveSign.Length > 0 && string.CompareOrdinal(s, pos, format.PositiveSign, 0, format.PositiveSign.Length) == 0)
                pos += format.PositiveSign.Length;
            return false;
        }
        static bool IsExponent(string s, int pos, NumberFormatInfo format)
        {
            // "E+20", "E-05" and "E20" are exponents; "ea" is a letter suffix.
            ReadSign(s, ref pos, format);
            return pos < s.Length && s[pos] >= '0' && s[pos] <= '9';
        }
        static int ReadDigits(string s, ref int pos, StringBuilder digits)
        {
            int start = pos;
            while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9')
                digits.Append(s[pos++]);
            return pos - start;
        }
        static int SeparatorLength(string s, int pos, NumberFormatInfo format)
        {
            // Short writes a point; double.ToString may write the culture's separator.
            if (pos >= s.Length)
                return 0;
            if (s[pos] == '.')
                return 1;
            string separator = format.NumberDecimalSeparator;
            if (separator.Length > 0 && string.CompareOrdinal(s, pos, separator, 0, separator.Length) == 0)
                return separator.Length;
            return 0;
        }
        //End Parsing


        //Boolean Operators
        public static bool operator ==(BigInteger leftSide, BigInteger rightSide)
        {
            // Values are compared; cachedString is only their text and plays no part.
            return leftSide.value == rightSide.value;
        }
        public static bool operator !=(BigInteger leftSide, BigInteger rightSide)
        {
            return leftSide.value != rightSide.value;
        }
        public static bool operator <(BigInteger leftSide, BigInteger rightSide)
        {
            return leftSide.value < rightSide.value;
        }
        public static bool operator >(BigInteger leftSide, BigInteger rightSide)
        {
            return leftSide.value > rightSide.value;
        }
        public static bool operator <=(BigInteger leftSide, BigInteger rightSide)
        {
            return leftSide.value <= rightSide.value;
        }
        public static bool operator >=(BigInteger leftSide, BigInteger rightSide)
        {
            return leftSide.value >= rightSide.value;
        }
        //End Boolean Operators

        //Arithmetic Operators
        public static BigInteger operator +(BigInteger leftSide, BigInteger rightSide)
        {
            return new BigInteger(leftSide.value + rightSide.value);
        }
        public static BigInteger operator -(BigInteger leftSide, BigInteger rightSide)
        {
            return new BigInteger(leftSide.value - rightSide.value);
        }
        public static BigInteger operator *(BigInteger leftSide, BigInteger rightSide)
        {
            return new BigInteger(leftSide.value * rightSide.value);
        }
        public static BigInteger operator /(BigInteger leftSide, BigInteger rightSide)
        {
            // Cuts toward zero, like integer division.
            return new BigInteger(leftSide.value / rightSide.value);
        }
        public static BigInteger operator -(BigInteger leftSide)
        {
            return new BigInteger(-leftSide.value);
        }
        public static BigInteger operator ++(BigInteger leftSide)
        {
            return new BigInteger(leftSide.value + 1);
        }
        //End Arithmetic Operators

        //Int Conversions
        public static implicit operator BigInteger(int rightSide)
        {
            // Lets int values be used with the operators above, as in "i < power - 1" or "value > 0".
            return new BigInteger(new System.Numerics.BigInteger(rightSide));
        }
        public static explicit operator int(BigInteger rightSide)
        {
            // Throws OverflowException when the value does not fit.
            return (int)rightSide.value;
        }
        //End Int Conversions
    }
}
