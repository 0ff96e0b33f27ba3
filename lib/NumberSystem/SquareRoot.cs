/*
 * Holds the square root of a BigInteger radicand as given, without reducing it, so √8 stays
 * \sqrt{8}. It is zero only for radicand 0, and its double comes from Math.Sqrt.
 */
using System.Numerics;

namespace NumberSystem
{
    /// <summary>
    /// 자연수의 제곱근 √n
    /// </summary>
    public sealed class SquareRoot : INumberSystem
    {
        public SquareRoot(BigInteger radicand)
        {
            Radicand = radicand;
        }

        /// <summary>
        /// 근호 안의 수
        /// </summary>
        public BigInteger Radicand { get; }

        public bool IsZero => Radicand.IsZero;

        public bool IsExact => true;

        public INumberSystem Simplify() => this;

        public double ToDouble() => Math.Sqrt((double)Radicand);

        public string ToLaTeX() => $@"\sqrt{{{Radicand}}}";
    }
}
