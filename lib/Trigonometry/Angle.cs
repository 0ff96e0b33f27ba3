using System.Numerics;

using NumberSystem;

namespace Trigonometry
{
    /// <summary>
    /// 각도 입력 방식
    /// </summary>
    public enum AngleMode
    {
        /// <summary>
        /// 값이 π의 계수
        /// </summary>
        FixedPi,
        /// <summary>
        /// 값이 라디안(double)
        /// </summary>
        RadianDouble
    }

    /// <summary>
    /// π 계수 = 2 × CycleCount + Remainder
    /// </summary>
    public sealed class AngleRadianPiResult
    {
        /// <summary>
        /// 한 바퀴(2π) 수
        /// </summary>
        public long CycleCount { get; init; }

        /// <summary>
        /// 남은 π 계수
        /// </summary>
        public Rational Remainder { get; init; } = Rational.Zero;
    }

    /// <summary>
    /// π 계수 각도의 정규화와 분해
    /// </summary>
    public static class Angle
    {
        /// <summary>
        /// π 계수를 [0, 2)로 접는다. 예: -1/2 → 3/2, 25/6 → 1/6.
        /// </summary>
        public static Rational NormalizeRadianPi(Rational piCoefficient)
        {
            BigInteger turn = 2 * piCoefficient.Denominator;
            // C# % keeps the dividend's sign, so a negative remainder is moved up by one turn.
            BigInteger rest = piCoefficient.Numerator % turn;
            if (rest.Sign < 0)
                rest += turn;
            return new Rational(rest, piCoefficient.Denominator);
        }

        /// <summary>
        /// π 계수를 바퀴 수와 나머지로 나눈다. 바퀴 수는 0 쪽으로 자르므로 나머지는 계수의 부호를
        /// 따른다. 예: 25/6 → 2, 1/6; -13/6 → -1, -1/6.
        /// </summary>
        public static AngleRadianPiResult DecomposeRadianPi(Rational piCoefficient)
        {
            BigInteger turn = 2 * piCoefficient.Denominator;
            BigInteger cycles = BigInteger.DivRem(piCoefficient.Numerator, turn, out BigInteger rest);
            return new AngleRadianPiResult
            {
                CycleCount = (long)cycles,
                Remainder = new Rational(rest, piCoefficient.Denominator)
            };
        }
    }
}
