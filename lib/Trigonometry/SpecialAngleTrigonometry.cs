using System.Numerics;

using NumberSystem;

namespace Trigonometry
{
    /// <summary>
    /// 15도 간격 특수각
    /// </summary>
    public sealed class SpecialAngleTrigonometry
    {
        private const int Step = 15;

        private SpecialAngleTrigonometry(int degree, bool isValid = true)
        {
            IsValid = isValid;
            NormalizedDegree = degree;
            NormalizedPiCoefficient = new Rational(degree, 180);
        }

        /// <summary>
        /// 특수각 여부
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// [0, 360) 범위의 도 값
        /// </summary>
        public double NormalizedDegree { get; }

        /// <summary>
        /// 같은 각도의 π 계수. 예: 30° → 1/6.
        /// </summary>
        public Rational NormalizedPiCoefficient { get; }

        /// <summary>
        /// 0°부터 345°까지 24개 특수각
        /// </summary>
        public static IEnumerable<SpecialAngleTrigonometry> AllSpecialAngles() =>
            Enumerable.Range(0, 360 / Step).Select(i => new SpecialAngleTrigonometry(i * Step));

        /// <summary>
        /// 정수 도 값(원 클릭)
        /// </summary>
        public static SpecialAngleTrigonometry FromDegree(long degree) => FromDegree(new Rational(degree));

        /// <summary>
        /// 유리수 도 값(입력). 15의 배수면 [0°, 360°)로 접은 특수각, 아니면 IsValid가 false.
        /// 예: 750 → 30, -30 → 330, 10 → 무효.
        /// </summary>
        public static SpecialAngleTrigonometry FromDegree(Rational degree)
        {
            if (!degree.Denominator.IsOne || !(degree.Numerator % Step).IsZero)
                return new SpecialAngleTrigonometry(0, isValid: false);
            BigInteger folded = degree.Numerator % 360;
            if (folded.Sign < 0)
                folded += 360;
            return new SpecialAngleTrigonometry((int)folded);
        }
    }
}
