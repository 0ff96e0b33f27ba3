/*
 * Checks that parsed text simplifies to a π coefficient, a plain Rational, or an inexact value
 * with the right double. It also checks that unreadable text throws FormatException and that
 * ToLaTeX gives the exact strings the renderer reads.
 */
using System.Numerics;
using NumberSystem;

namespace UnitCircleAnalyzer.Tests
{
    public class NumberSystemTests
    {
        /// <summary>
        /// Reads the π coefficient the way TrigGraphViewModel.TryGetPiCoefficient does.
        /// </summary>
        private static Rational PiCoefficient(string text)
        {
            // Fails unless Simplify leaves a NumberProduct whose only remaining factor is Pi, and
            // then returns its coefficient.
            var product = Assert.IsType<NumberProduct>(NumberExpressionParser.Parse(text).Simplify());
            Assert.IsType<Pi>(Assert.Single(product.WithoutRationalCoefficient()));
            return product.GetRationalCoefficient();
        }

        [Fact]
        public void TypedRadiansKeepAnExactPiCoefficient()
        {
            Assert.Equal(new Rational(3, 4), PiCoefficient("(3π)/(4)"));
            // π - π/6 must combine into the single coefficient 5/6 instead of staying a sum.
            Assert.Equal(new Rational(5, 6), PiCoefficient("π-(π)/(6)"));
            Assert.Equal(new Rational(1, 2), PiCoefficient("(1)/(2)π"));
            Assert.IsType<Pi>(NumberExpressionParser.Parse("π").Simplify());
        }

        [Fact]
        public void TypedDegreesAreRationals()
        {
            Assert.Equal(new Rational(750), NumberExpressionParser.Parse("750").Simplify());
            Assert.Equal(new Rational(-30), NumberExpressionParser.Parse("-30").Simplify());
            // 1.5 must come back as the reduced fraction 3/2.
            var half = Assert.IsType<Rational>(NumberExpressionParser.Parse("1.5").Simplify());
            Assert.Equal((new BigInteger(3), new BigInteger(2)), (half.Numerator, half.Denominator));
        }

        [Fact]
        public void ValuesThatCannotStayExactStillGiveTheirDouble()
        {
            // 1/π is not a rational multiple of π, so it stays inexact, but its double must still
            // match to 12 places.
            INumberSystem reciprocal = NumberExpressionParser.Parse("(1)/(π)").Simplify();
            Assert.False(reciprocal.IsExact);
            Assert.Equal(1 / Math.PI, reciprocal.ToDouble(), 12);
            Assert.Equal(Math.PI - 1, NumberExpressionParser.Parse("π-1").ToDouble(), 12);
        }

        [Theory]
        [InlineData("")]
        [InlineData("1.2.3")]
        [InlineData("--")]
        [InlineData("()")]
        [InlineData("5-")]
        public void UnreadableTextThrowsFormatException(string text)
        {
            // Each case must throw: empty text, a second decimal point, two operators alone, empty
            // parentheses and a trailing minus.
            Assert.Throws<FormatException>(() => NumberExpressionParser.Parse(text));
        }

        [Fact]
        public void LaTeXIsWhatTheRendererReads()
        {
            Assert.Equal(@"\pi", (Rational.One * new Pi()).ToLaTeX());
            Assert.Equal(@"2\pi", (new Rational(2) * new Pi()).ToLaTeX());
            // A coefficient of -1 writes only its minus sign.
            Assert.Equal(@"-\pi", (new Rational(-1) * new Pi()).ToLaTeX());
            Assert.Equal(@"\frac{\pi}{6}", (new Rational(1, 6) * new Pi()).ToLaTeX());
            Assert.Equal(@"\frac{3\pi}{4}", (new Rational(3, 4) * new Pi()).ToLaTeX());
            // A zero coefficient drops π entirely.
            Assert.Equal("0", (Rational.Zero * new Pi()).ToLaTeX());
            // The constructor moves the sign of 1/-2 onto the numerator before it is written.
            Assert.Equal(@"-\frac{1}{2}", new Rational(1, -2).ToLaTeX());
            Assert.Equal(@"\frac{\sqrt{3}}{2}", new NumberProduct(new Rational(1, 2), new SquareRoot(3)).ToLaTeX());
            // The -1 × √3 term writes its own minus sign, so no plus is put before it.
            Assert.Equal(@"2-\sqrt{3}", new NumberSum(new Rational(2), new NumberProduct(new Rational(-1), new SquareRoot(3))).ToLaTeX());
        }
    }
}
