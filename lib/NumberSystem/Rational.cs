/*
 * Holds a rational number as a reduced fraction with a positive denominator. Every arithmetic
 * operator builds its result through the same constructor, so results come out reduced too.
 * Equality and hashing compare numerator and denominator directly, and that works only because
 * equal values always reduce to the same parts. Multiplying by Pi gives the NumberProduct that the
 * tests read back as a π coefficient.
 */
using System.Numerics;

namespace NumberSystem
{
    /// <summary>
    /// 유리수: 기약분수, 분모는 항상 양수
    /// </summary>
    public sealed class Rational : INumberSystem, IEquatable<Rational>
    {
        public static readonly Rational Zero = new(0);
        public static readonly Rational One = new(1);

        public Rational(BigInteger value) : this(value, BigInteger.One)
        {
        }

        public Rational(BigInteger numerator, BigInteger denominator)
        {
            // Operator / reaches this throw when its right operand is zero, because the new
            // denominator becomes left.Denominator × 0.
            if (denominator.IsZero)
                throw new DivideByZeroException("분모가 0입니다.");

            // The sign moves to the numerator and the common factor is cancelled, so equal
            // values always have equal parts. For example, 4/-6 becomes -2/3.
            BigInteger gcd = BigInteger.GreatestCommonDivisor(numerator, denominator);
            // GreatestCommonDivisor never returns a negative value, so a negative denominator is
            // fixed by dividing by -gcd. A zero numerator has gcd |d|, so 0/5 becomes 0/1.
            if (denominator.Sign < 0)
                gcd = -gcd;
            Numerator = numerator / gcd;
            Denominator = denominator / gcd;
        }

        /// <summary>
        /// 분자
        /// </summary>
        public BigInteger Numerator { get; }

        /// <summary>
        /// 분모(양수)
        /// </summary>
        public BigInteger Denominator { get; }

        public bool IsZero => Numerator.IsZero;

        public bool IsPositive => Numerator.Sign > 0;

        public bool IsExact => true;

        public Rational Negate() => new(-Numerator, Denominator);

        public INumberSystem Simplify() => this;

        public double ToDouble() => (double)Numerator / (double)Denominator;

        public string ToLaTeX()
        {
            string sign = Numerator.Sign < 0 ? "-" : "";
            BigInteger n = BigInteger.Abs(Numerator);
            // A denominator of 1 writes only the integer, so -4/2 gives -2. In every other case
            // the sign stays outside the fraction, as in -\frac{1}{2}.
            return Denominator.IsOne ? sign + n : $@"{sign}\frac{{{n}}}{{{Denominator}}}";
        }

        /// <summary>
        /// Cross-multiplies and leaves the reduction to the constructor. For example, 1/6 + 1/3
        /// gives 9/18, which reduces to 1/2.
        /// </summary>
        public static Rational operator +(Rational left, Rational right) =>
            new(left.Numerator * right.Denominator + right.Numerator * left.Denominator, left.Denominator * right.Denominator);

        public static Rational operator *(Rational left, Rational right) =>
            new(left.Numerator * right.Numerator, left.Denominator * right.Denominator);

        /// <summary>
        /// For example, (1/2) / (-3/4) gives 4/-6, which the constructor turns into -2/3.
        /// </summary>
        public static Rational operator /(Rational left, Rational right) =>
            new(left.Numerator * right.Denominator, left.Denominator * right.Numerator);

        /// <summary>
        /// 유리수 × π
        /// </summary>
        public static NumberProduct operator *(Rational left, Pi right) => new(left, right);

        public bool Equals(Rational? other) => other is not null && Numerator == other.Numerator && Denominator == other.Denominator;

        public override bool Equals(object? obj) => Equals(obj as Rational);

        /// <summary>
        /// Hashes the same two parts that Equals compares, so equal rationals hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Numerator, Denominator);
    }
}
