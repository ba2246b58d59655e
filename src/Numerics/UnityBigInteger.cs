/*
 * Wraps BigInteger so Unity can serialize it: the value lives in a serialized string, with a
 * BigInteger kept beside it. Reading Value reparses the string when the two have drifted, as after
 * deserialization or an inspector edit. Setting Value writes the string back, so operators that go
 * through Value keep both in step. Every operator builds a fresh result. Operators taking a double
 * scale it by 10000 and so keep four decimal places. An implicit conversion lets int values be
 * used where a wrapped value is expected.
 */
using System;

namespace Numerics
{
    [Serializable]
    public class UnityBigInteger
    {
        /// <summary>
        /// The only serialized state; bigInt is rebuilt from it on demand.
        /// </summary>
        [UnityEngine.SerializeField]
        public string cachedString = "0";
        BigInteger bigInt = new BigInteger();

        //Constructors:
        public UnityBigInteger()
        {
            // Parses the field initializer "0", so a new instance holds zero.
            bigInt = new BigInteger(cachedString);
        }
        public UnityBigInteger(string digits)
        {
            ParseString(digits);
        }
        public UnityBigInteger(BigInteger val)
        {
            ParseString(val.ToString());
        }
        //End Constructors


        //Value:
        public BigInteger Value
        {
            get
            {
                // On a mismatch, copies the wrapper's string into the BigInteger and calls
                // UpgradeDigits to reload it.
                if (bigInt.cachedString != cachedString)
                {
                    bigInt.cachedString = cachedString;
                    bigInt.UpgradeDigits();
                }
                return bigInt;
            }
            set { bigInt = value; UpdateCachedString(); }
        }
        public string Short
        {
            // Reads through Value, so a changed serialized string is parsed first.
            get  { return Value.Short(); }
        }
        public string ToString
        {
            get  { return Value.ToString(); }
        }
        public void UpdateCachedString()
        {
            cachedString = bigInt.UpdateCachedString();
        }
        public void ParseString(string digits)
        {
            cachedString = digits;
            bigInt = new BigInteger(cachedString);
        }
        //End Value


        //Non-Operator Methods
        public UnityBigInteger Pow(BigInteger power)
        {
            // Returns 1 through the implicit int conversion.
            if (power == 0)
                return 1;

            BigInteger value = this.Value;
            // Multiplies a copy, so this instance keeps its value. For example, 3 with power 3
            // becomes 9, then 27. A power of 1 or less gives the value itself.
            BigInteger result = value;
            for (BigInteger i = 0; i < power - 1; i++)
                result *= value;

            return new UnityBigInteger(result);
        }
        public BigInteger Length()
        {
            BigInteger val = this.Value;
            BigInteger length = 0;
            // Counts decimal digits by repeated division by 10: 1234 gives 4, while zero and
            // negative values give 0.
            while (val > 0)
            {
                val = val / 10;
                length++;
            }
            return length;
        }
        //End Non-Operator Methods


        //Boolean Operators
        public static bool operator <=(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            // Each side is resynced from its serialized string through Value before comparing.
            return leftSide.Value <= rightSide.Value;
        }
        public static bool operator >=(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            return leftSide.Value >= rightSide.Value;
        }
        public static bool operator <(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            return leftSide.Value < rightSide.Value;
        }
        public static bool operator >(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            return leftSide.Value > rightSide.Value;
        }
        public static bool operator ==(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            return leftSide.Value == rightSide.Value;
        }
        public static bool operator !=(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            return leftSide.Value != rightSide.Value;
        }
        //End Boolean Operators

        //UnityBigInteger Operators
        public static UnityBigInteger operator /(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            // Assigning through Value also refreshes the result's serialized string.
            result.Value = leftSide.Value / rightSide.Value;
            return result;
        }
        public static UnityBigInteger operator *(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = leftSide.Value * rightSide.Value;
            return result;
        }
        public static UnityBigInteger operator +(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = leftSide.Value + rightSide.Value;
            return result;
        }
        public static UnityBigInteger operator -(UnityBigInteger leftSide, UnityBigInteger rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = leftSide.Value - rightSide.Value;
            return result;
        }
        public static UnityBigInteger operator -(UnityBigInteger leftSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = -leftSide.Value; return result;
        }
        //End UnityBigInteger Operators

        //Double Operators
        public static UnityBigInteger operator *(UnityBigInteger leftSide, double rightSide)
        {
            int k = 10000;

            UnityBigInteger result = new UnityBigInteger();

            // Keeps four decimal places of the factor: 250 * 1.23456 becomes 12345 * 250 / 10000,
            // which is 308 after integer division.
            result.Value = (new BigInteger(Math.Truncate(rightSide * k).ToString()) * leftSide.Value) / k;

            return result;
        }
        public static UnityBigInteger operator /(UnityBigInteger leftSide, double rightSide)
        {
            int k = 10000;

            UnityBigInteger result = new UnityBigInteger();

            // Scales both divisor and dividend by 10000: 100 / 2.5 gives 1000000 / 25000 = 40.
            var scaledDivisor = new BigInteger((rightSide*k).ToString());
            var quotient = (leftSide.Value * k) / scaledDivisor;
            // Adds the quotient to the fresh result, which starts at zero.
            result.Value = result.Value + quotient;


            return result;
        }
        public static int DigitsCount(double n)
        {
            // Floor of log10 plus one: 999 gives 3 and 1000 gives 4.
            return (int)(Math.Floor(Math.Log10(n)) + 1);
        }
        //End Double Operators

        //Int Operators
        public static bool operator ==(UnityBigInteger leftSide, int rightSide)
        {
            // Resyncs through Value before comparing with the int.
            return leftSide.Value == rightSide;
        }
        public static bool operator !=(UnityBigInteger leftSide, int rightSide)
        {
            return leftSide.Value != rightSide;
        }
        public static bool operator <(UnityBigInteger leftSide, int rightSide)
        {
            return leftSide.Value < rightSide;
        }
        public static bool operator >(UnityBigInteger leftSide, int rightSide)
        {
            return leftSide.Value > rightSide;
        }
        public static bool operator <=(UnityBigInteger leftSide, int rightSide)
        {
            return leftSide.Value <= rightSide;
        }
        public static bool operator >=(UnityBigInteger leftSide, int rightSide)
        {
            return leftSide.Value >= rightSide;
        }
        public static UnityBigInteger operator /(UnityBigInteger leftSide, int rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = leftSide.Value / rightSide;
            return result;
        }
        public static UnityBigInteger operator *(UnityBigInteger leftSide, int rightSide)
        {
            UnityBigInteger result = new UnityBigInteger();
            result.Value = leftSide.Value * rightSide;
            return result;
        }
        public static implicit operator UnityBigInteger(int rightSide)
        {
            // Allows returns such as the 1 in Pow, and int values as operands of operators taking
            // two wrapped values.
            return new UnityBigInteger(rightSide);
        }
        //End Int Operators
    }
}
