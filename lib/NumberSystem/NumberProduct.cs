using System.Numerics;

namespace NumberSystem
{
    /// <summary>
    /// 유리 계수 × 나머지 인수들의 곱
    /// </summary>
    public sealed class NumberProduct : INumberSystem
    {
        public NumberProduct(Rational coefficient, params INumberSystem[] factors)
        {
            Coefficient = coefficient;
            Factors = factors;
        }

        private Rational Coefficient { get; }

        private IReadOnlyList<INumberSystem> Factors { get; }

        public bool IsZero => Coefficient.IsZero;

        public bool IsExact => Factors.All(f => f.IsExact);

        /// <summary>
        /// 유리 계수
        /// </summary>
        public Rational GetRationalCoefficient() => Coefficient;

        /// <summary>
        /// 유리 계수를 뺀 나머지 인수들
        /// </summary>
        public IReadOnlyList<INumberSystem> WithoutRationalCoefficient() => Factors;

        public INumberSystem Simplify()
        {
            // A zero coefficient or no factor leaves a plain rational, and a coefficient of 1 with
            // one factor leaves that factor. For example, 1 × π becomes π.
            if (Coefficient.IsZero || Factors.Count == 0)
                return Coefficient;
            if (Coefficient.Equals(Rational.One) && Factors.Count == 1)
                return Factors[0].Simplify();
            return this;
        }

        public double ToDouble() => Factors.Aggregate(Coefficient.ToDouble(), (product, f) => product * f.ToDouble());

        public string ToLaTeX()
        {
            if (Coefficient.IsZero || Factors.Count == 0)
                return Coefficient.ToLaTeX();

            string sign = Coefficient.IsPositive ? "" : "-";
            BigInteger n = BigInteger.Abs(Coefficient.Numerator);
            BigInteger d = Coefficient.Denominator;

            // A sum alone over a denominator needs no parentheses; anywhere else it is multiplied
            // and gets them. For example, \frac{\sqrt{6}-\sqrt{2}}{4} but -(2-\sqrt{3}).
            bool bareSum = n.IsOne && !d.IsOne && Factors.Count == 1;
            string body = string.Concat(Factors.Select(f => f is NumberSum && !bareSum ? "(" + f.ToLaTeX() + ")" : f.ToLaTeX()));
            // A coefficient of 1 is not written. For example, 1/6 × π gives \frac{\pi}{6}.
            string top = n.IsOne ? body : n + body;

            return d.IsOne ? sign + top : $@"{sign}\frac{{{top}}}{{{d}}}";
        }
    }
}
