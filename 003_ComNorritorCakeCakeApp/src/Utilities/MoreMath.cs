/*
 * Provides float minimum and maximum helpers for two to four values or an array, double extensions
 * that round to a number of significant figures or give the size of one unit in the last kept
 * figure, and an integer modulo whose result takes the modulus's sign.
 */
using System;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.Utilities
{
    public static class MoreMath
    {
        public static float Max(float x, float y) => Math.Max(x, y);
        public static float Max(float x, float y, float z) => Math.Max(x, Math.Max(y, z));
        public static float Max(float x, float y, float z, float w) => Math.Max(Math.Max(x, y), Math.Max(z, w));
        /// <summary>
        /// LINQ's Max throws InvalidOperationException on an empty array, and so does Min below.
        /// </summary>
        public static float Max(params float[] values) => values.Max();
        public static float Min(float x, float y) => Math.Min(x, y);
        public static float Min(float x, float y, float z) => Math.Min(x, Math.Min(y, z));
        public static float Min(float x, float y, float z, float w) => Math.Min(Math.Min(x, y), Math.Min(z, w));
        public static float Min(params float[] values) => values.Min();

        public static double RoundToSignificantFigures(this double x, int significantFigures)
        {
            if (significantFigures < 1) throw new ArgumentOutOfRangeException(nameof(significantFigures));

            if (Double.IsNaN(x)) return x;
            if (Math.Abs(x) < double.Epsilon) return 0.0;

            // The factor scales x into magnitude 0.1 to 1: for 1234, Floor(Log10) is 3, factor is
            // 0.0001, giving 0.1234, rounded to 2 figures 0.12, divided back 1200.
            double factor = Math.Pow(0.1, Math.Floor(Math.Log10(Math.Abs(x))) + 1);
            return Math.Round(x * factor, significantFigures) / factor;
        }

        public static double GetEpsilonAtSignificantFigures(this double x, int significantFigures)
        {
            if (significantFigures < 1) throw new ArgumentOutOfRangeException(nameof(significantFigures));

            if (Double.IsNaN(x)) throw new ArgumentOutOfRangeException(nameof(x));
            if (Math.Abs(x) < double.Epsilon) return double.Epsilon;

            // For 1234 with 2 figures this is 10^(4-2) = 100.
            return Math.Pow(10.0, (Math.Floor(Math.Log10(Math.Abs(x))) + 1) - significantFigures);
        }

        public static int Modulo(int value, int modulus)
        {
            // For -3 mod 5, -3 % 5 is -3, adding 5 gives 2, and 2 % 5 is 2; a zero modulus throws
            // DivideByZeroException.
            return (value % modulus + modulus) % modulus;
        }
    }
}
