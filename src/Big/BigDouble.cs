using System;
using System.Globalization;

namespace Big
{
    /// <summary>
    /// A number kept as numerator × 10^exponent, the numerator normalised to 1 ≤ |numerator| &lt; 10
    /// (zero is 0 × 10^0), so money far past double's range still adds, multiplies and compares.
    /// Instances never change; every operation returns a new value.
    /// </summary>
    [Serializable]
    public class BigDouble : IComparable<BigDouble>
    {
        /// <summary>
        /// Past this many powers of ten apart, the smaller operand no longer changes a sum.
        /// </summary>
        private const long PrecisionDigits = 17;

        public readonly double numerator;
        public readonly long exponent;

        public BigDouble(double value) : this(value, 0)
        {
        }

        private BigDouble(double num, long exp)
        {
            if (num == 0 || double.IsNaN(num) || double.IsInfinity(num))
            {
                numerator = num;
                exponent = num == 0 ? 0 : exp;
                return;
            }
            // Moves the decimal point until one digit stands before it; 37714.8 becomes 3.77148e4.
            long shift = (long)Math.Floor(Math.Log10(Math.Abs(num)));
            num = num / Math.Pow(10, shift);
            exp += shift;
            // Log10 can miss by one at exact powers of ten.
            if (Math.Abs(num) >= 10) { num /= 10; exp++; }
            else if (Math.Abs(num) < 1) { num *= 10; exp--; }
            numerator = num;
            exponent = exp;
        }

        /// <summary>
        /// numerator × 10^exponent; create(1, 6) is one million, create(25, 2) is 2500.
        /// </summary>
        public static BigDouble create(double num, long exp)
        {
            return new BigDouble(num, exp);
        }

        public static implicit operator BigDouble(double value)
        {
            return new BigDouble(value);
        }

        /// <summary>
        /// Values past double's range become infinity.
        /// </summary>
        private double ToDouble()
        {
            if (exponent > 308) return numerator > 0 ? double.PositiveInfinity : double.NegativeInfinity;
            if (exponent < -330) return 0;
            if (!double.IsFinite(numerator)) return numerator;
            // Read back as decimal digits: scaling the rounded numerator can land a hair off (131069 read 131068.99999999999).
            return double.Parse(numerator.ToString("R", CultureInfo.InvariantCulture) + "E" + exponent, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The whole part, cut toward zero like an int cast; values past int's range saturate.
        /// </summary>
        public int ToInt()
        {
            double d = Math.Truncate(ToDouble());
            if (d >= int.MaxValue) return int.MaxValue;
            if (d <= int.MinValue) return int.MinValue;
            return (int)d;
        }

        public static BigDouble operator +(BigDouble a, BigDouble b)
        {
            if (a.numerator == 0) return b;
            if (b.numerator == 0) return a;
            if (a.exponent < b.exponent)
            {
                BigDouble t = a; a = b; b = t;
            }
            long diff = a.exponent - b.exponent;
            if (diff > PrecisionDigits) return a;
            // Inside double's range the sum is taken on the plain values, so whole coins add up exactly (14 + 2 gives 16, not 15.999999999999998).
            if (a.exponent < 300 && b.exponent > -300) return new BigDouble(a.ToDouble() + b.ToDouble());
            return new BigDouble(a.numerator + b.numerator / Math.Pow(10, diff), a.exponent);
        }

        public static BigDouble operator -(BigDouble a)
        {
            return new BigDouble(-a.numerator, a.exponent);
        }

        public static BigDouble operator -(BigDouble a, BigDouble b)
        {
            return a + (-b);
        }

        public static BigDouble operator *(BigDouble a, BigDouble b)
        {
            return new BigDouble(a.numerator * b.numerator, a.exponent + b.exponent);
        }

        public static BigDouble operator /(BigDouble a, BigDouble b)
        {
            if (b.numerator == 0) throw new DivideByZeroException("BigDouble division by zero");
            return new BigDouble(a.numerator / b.numerator, a.exponent - b.exponent);
        }

        /// <summary>
        /// value^power; the exponent is split into whole and fractional powers of ten, so
        /// Pow(4e6, 0.5) is 2e3. Negative values follow Math.Pow (fractional powers give NaN).
        /// </summary>
        public static BigDouble Pow(BigDouble value, double power)
        {
            if (value.numerator == 0) return power == 0 ? new BigDouble(1) : new BigDouble(0);
            double exp = value.exponent * power;
            double whole = Math.Floor(exp);
            return new BigDouble(Math.Pow(value.numerator, power) * Math.Pow(10, exp - whole), (long)whole);
        }

        public static BigDouble Max(BigDouble a, BigDouble b)
        {
            return a >= b ? a : b;
        }

        /// <summary>
        /// Rounds to the nearest whole number (halves away from zero) while the value is below
        /// 10^maxExponent; larger values are whole already at double precision and come back as
        /// they are. 37714.825124999999 rounds to 37715.
        /// </summary>
        public BigDouble RoundSmall(long maxExponent)
        {
            if (exponent >= maxExponent || exponent > PrecisionDigits) return this;
            return new BigDouble(Math.Round(ToDouble(), MidpointRounding.AwayFromZero));
        }

        public int CompareTo(BigDouble other)
        {
            return Math.Sign((this - other).numerator);
        }

        public static bool operator <(BigDouble a, BigDouble b) { return a.CompareTo(b) < 0; }
        public static bool operator >(BigDouble a, BigDouble b) { return a.CompareTo(b) > 0; }
        public static bool operator <=(BigDouble a, BigDouble b) { return a.CompareTo(b) <= 0; }
        public static bool operator >=(BigDouble a, BigDouble b) { return a.CompareTo(b) >= 0; }

        public static bool operator ==(BigDouble a, BigDouble b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(BigDouble a, BigDouble b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            BigDouble other = obj as BigDouble;
            return !ReferenceEquals(other, null) && other.numerator == numerator && other.exponent == exponent;
        }

        public override int GetHashCode()
        {
            return numerator.GetHashCode() ^ exponent.GetHashCode();
        }

        /// <summary>
        /// Plain digits with at most `decimals` decimals while the value fits in 15 digits
        /// ("37714.83"), else numerator and exponent ("3.77e21").
        /// </summary>
        public string ToString(int decimals)
        {
            string format = decimals > 0 ? "0." + new string('#', decimals) : "0";
            if (exponent < 15 && exponent > -5)
            {
                return ToDouble().ToString(format, CultureInfo.InvariantCulture);
            }
            return numerator.ToString(format, CultureInfo.InvariantCulture) + "e" + exponent;
        }

        public override string ToString()
        {
            return ToString(2);
        }
    }
}
