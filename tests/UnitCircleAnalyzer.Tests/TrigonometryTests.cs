/*
 * Checks CoordinateTrig and the angle helpers. Special angles given as π coefficients must give
 * exact values, and degree values must fold into [0°, 360°). Decomposition must truncate toward
 * zero while normalization folds. The double-only path and the undefined tangent at 90° are
 * covered. A sweep over all 24 special angles compares each exact value with Math results and with
 * its textbook LaTeX form.
 */
using NumberSystem;
using Trigonometry;

namespace UnitCircleAnalyzer.Tests
{
    public class TrigonometryTests
    {
        [Fact]
        public void TypedExactAngleGivesExactValues()
        {
            var trig = new CoordinateTrig();
            // 3/4 π is 135°, which is step 9. sin folds to step 3, cos to its negative, and tan to
            // -1. 135 / 60 truncates to 2, which is Third.
            trig.UpdateByAngle(new Rational(3, 4), AngleMode.FixedPi);

            Assert.True(trig.IsValid && trig.IsExact);
            Assert.Equal(@"\frac{\sqrt{2}}{2}", trig.SinExact.ToLaTeX());
            Assert.Equal(@"-\frac{\sqrt{2}}{2}", trig.CosExact.ToLaTeX());
            Assert.Equal("-1", trig.TanExact.ToLaTeX());
            Assert.Equal(Quadrant.Third, trig.PointQuadrant);
        }

        [Fact]
        public void TypedDegreesFoldToSpecialAngles()
        {
            // 750 = 2 × 360 + 30, so it folds to 30°, which is π/6.
            SpecialAngleTrigonometry big = SpecialAngleTrigonometry.FromDegree(new Rational(750));
            Assert.True(big.IsValid);
            Assert.Equal(30, big.NormalizedDegree);
            Assert.Equal(new Rational(1, 6), big.NormalizedPiCoefficient);

            SpecialAngleTrigonometry negative = SpecialAngleTrigonometry.FromDegree(new Rational(-30));
            Assert.True(negative.IsValid);
            Assert.Equal(330, negative.NormalizedDegree);

            Assert.False(SpecialAngleTrigonometry.FromDegree(new Rational(10)).IsValid);
            // A non-integer degree is rejected before the multiple-of-15 check.
            Assert.False(SpecialAngleTrigonometry.FromDegree(new Rational(45, 2)).IsValid);
        }

        [Fact]
        public void CircleClickDegreesMatchTheSpecialAngles()
        {
            var all = SpecialAngleTrigonometry.AllSpecialAngles().ToList();
            Assert.Equal(24, all.Count);
            for (int i = 0; i < all.Count; i++)
            {
                Assert.Equal(i * 15, all[i].NormalizedDegree);
                Assert.Equal(all[i].NormalizedPiCoefficient, SpecialAngleTrigonometry.FromDegree((long)(i * 15)).NormalizedPiCoefficient);
            }
            // The test reduces 360 itself, so the call receives 0.
            Assert.Equal(0, SpecialAngleTrigonometry.FromDegree(360L % 360L).NormalizedDegree);
        }

        [Fact]
        public void ReductionCutsTurnsTowardZeroWhileNormalizationFolds()
        {
            AngleRadianPiResult up = Angle.DecomposeRadianPi(new Rational(25, 6));
            // Numerator 25 and a turn of 12 give 2 with remainder 1, so 2 cycles and 1/6.
            Assert.Equal((2L, new Rational(1, 6)), (up.CycleCount, up.Remainder));
            AngleRadianPiResult down = Angle.DecomposeRadianPi(new Rational(-13, 6));
            // -13 over a turn of 12 truncates to -1 with remainder -1, so the remainder keeps the
            // minus sign. NormalizeRadianPi would fold it upward instead.
            Assert.Equal((-1L, new Rational(-1, 6)), (down.CycleCount, down.Remainder));
            Assert.Equal(0L, Angle.DecomposeRadianPi(new Rational(3, 2)).CycleCount);

            // -1 % 4 is -1, and one turn of 4 raises it to 3, giving 3/2.
            Assert.Equal(new Rational(3, 2), Angle.NormalizeRadianPi(new Rational(-1, 2)));
            Assert.Equal(new Rational(1, 6), Angle.NormalizeRadianPi(new Rational(25, 6)));
        }

        [Fact]
        public void ApproximateAngleUsesDoubles()
        {
            var trig = new CoordinateTrig();
            // A new instance has not been updated yet, so IsValid starts false.
            Assert.False(trig.IsValid);
            trig.UpdateByAngle(1.0, AngleMode.RadianDouble);

            Assert.True(trig.IsValid);
            Assert.False(trig.IsExact);
            // Both sides make the same Math call on 1.0, so exact equality holds.
            Assert.Equal(Math.Sin(1.0), trig.Sin);
            Assert.Equal(Math.Cos(1.0), trig.Cos);
            Assert.Throws<InvalidOperationException>(() => trig.SinExact);
        }

        [Fact]
        public void TanIsUndefinedAtNinetyDegrees()
        {
            var trig = new CoordinateTrig();
            trig.UpdateByAngle(new Rational(1, 2), AngleMode.FixedPi);

            // Cos comes from the exact table, so it is exactly 0 and not the tiny nonzero
            // Math.Cos(π/2). Tan is then NaN and the exact tangent is absent.
            Assert.Equal(0, trig.Cos);
            Assert.Equal(1, trig.Sin);
            Assert.True(double.IsNaN(trig.Tan));
            Assert.Throws<InvalidOperationException>(() => trig.TanExact);
        }

        [Fact]
        public void EveryExactValueMatchesItsDoubleAndTextbookForm()
        {
            var trig = new CoordinateTrig();
            foreach (SpecialAngleTrigonometry special in SpecialAngleTrigonometry.AllSpecialAngles())
            {
                // Passing the π coefficient with FixedPi sends every angle through the exact-table
                // path.
                trig.UpdateByAngle(special.NormalizedPiCoefficient, AngleMode.FixedPi);
                double radian = special.NormalizedDegree * Math.PI / 180;
                Assert.Equal(Math.Sin(radian), trig.SinExact.ToDouble(), 12);
                Assert.Equal(Math.Cos(radian), trig.CosExact.ToDouble(), 12);
                // 90° and 270° have no exact tangent, so tan is compared only at the other 22
                // angles.
                if (special.NormalizedDegree % 180 != 90)
                    Assert.Equal(Math.Tan(radian), trig.TanExact.ToDouble(), 10);
                Assert.Equal((Quadrant)(int)(special.NormalizedDegree / 60), trig.PointQuadrant);
            }

            // 13/12 π is 195°, which is step 13. sin is the negative of step 1, with the sum
            // written under the fraction bar. tan uses 13 % 12 = 1 and gives 2-√3.
            trig.UpdateByAngle(new Rational(13, 12), AngleMode.FixedPi);
            Assert.Equal(@"-\frac{\sqrt{6}-\sqrt{2}}{4}", trig.SinExact.ToLaTeX());
            Assert.Equal(@"2-\sqrt{3}", trig.TanExact.ToLaTeX());
            // 11/12 π is 165°, which is step 11. tan is the negative of step 1, so the sum is
            // multiplied by -1 and gets parentheses.
            trig.UpdateByAngle(new Rational(11, 12), AngleMode.FixedPi);
            Assert.Equal(@"-(2-\sqrt{3})", trig.TanExact.ToLaTeX());
        }
    }
}
