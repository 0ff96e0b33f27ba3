using NumberSystem;

namespace Trigonometry
{
    /// <summary>
    /// 점 (cos, sin)이 놓인 원의 60도 구간. First는 [0°, 60°), Sixth는 [300°, 360°).
    /// </summary>
    public enum Quadrant
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth
    }

    /// <summary>
    /// 현재 각도의 삼각함수 값. 특수각이면 정확값도 구한다.
    /// </summary>
    public sealed class CoordinateTrig
    {
        /// <summary>
        /// sin of 0°, 15°, …, 90°, each as a rational coefficient times an optional factor.
        /// </summary>
        private static readonly (Rational Coefficient, INumberSystem? Factor)[] SinSteps =
        {
            (Rational.Zero, null),
            (new Rational(1, 4), new NumberSum(new SquareRoot(6), new NumberProduct(new Rational(-1), new SquareRoot(2)))),
            (new Rational(1, 2), null),
            (new Rational(1, 2), new SquareRoot(2)),
            (new Rational(1, 2), new SquareRoot(3)),
            (new Rational(1, 4), new NumberSum(new SquareRoot(6), new SquareRoot(2))),
            (Rational.One, null)
        };

        /// <summary>
        /// tan of 0°, 15°, …, 75°.
        /// </summary>
        private static readonly (Rational Coefficient, INumberSystem? Factor)[] TanSteps =
        {
            (Rational.Zero, null),
            (Rational.One, new NumberSum(new Rational(2), new NumberProduct(new Rational(-1), new SquareRoot(3)))),
            (new Rational(1, 3), new SquareRoot(3)),
            (Rational.One, null),
            (Rational.One, new SquareRoot(3)),
            (Rational.One, new NumberSum(new Rational(2), new SquareRoot(3)))
        };

        private INumberSystem? _sinExact;
        private INumberSystem? _cosExact;
        private INumberSystem? _tanExact;
        private double _degree;

        /// <summary>
        /// 유한한 sin, cos 값이 있는지 여부(갱신 전에는 false)
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// 특수각이라 정확값이 있는지 여부
        /// </summary>
        public bool IsExact { get; private set; }

        public double Sin { get; private set; }

        public double Cos { get; private set; }

        /// <summary>
        /// tan 값. cos가 정확히 0이면 NaN.
        /// </summary>
        public double Tan { get; private set; }

        public INumberSystem SinExact => _sinExact ?? throw new InvalidOperationException("정확값이 없는 각도입니다.");

        public INumberSystem CosExact => _cosExact ?? throw new InvalidOperationException("정확값이 없는 각도입니다.");

        /// <summary>
        /// tan 정확값. 90°, 270°처럼 정의되지 않으면 예외.
        /// </summary>
        public INumberSystem TanExact => _tanExact ?? throw new InvalidOperationException("tan 정확값이 정의되지 않습니다.");

        /// <summary>
        /// 점 (cos, sin)의 60도 구간
        /// </summary>
        public Quadrant PointQuadrant => (Quadrant)(int)(_degree / 60);

        /// <summary>
        /// 유리수 각도. FixedPi면 π 계수로 읽고, 특수각이면 정확값을 구한다.
        /// </summary>
        public void UpdateByAngle(Rational value, AngleMode mode)
        {
            SpecialAngleTrigonometry? special = mode == AngleMode.FixedPi
                ? SpecialAngleTrigonometry.FromDegree(Angle.NormalizeRadianPi(value) * new Rational(180))
                : null;
            if (special is not { IsValid: true })
            {
                UpdateByAngle(value.ToDouble(), mode);
                return;
            }

            // Step k is 15k°. sin(180° - x) = sin x and sin(180° + x) = -sin x fold it onto the
            // first quadrant; cos x = sin(x + 90°); tan repeats every 180° and tan(180° - x) =
            // -tan x. For example, 135° is step 9: sin is step 3, cos is -(step 3), tan is -1.
            int k = (int)special.NormalizedDegree / 15;
            _sinExact = SinOfStep(k);
            _cosExact = SinOfStep((k + 6) % 24);
            int t = k % 12;
            _tanExact = t == 6 ? null : t < 6 ? Signed(1, TanSteps[t]) : Signed(-1, TanSteps[12 - t]);

            _degree = special.NormalizedDegree;
            Sin = _sinExact.ToDouble();
            Cos = _cosExact.ToDouble();
            Tan = _tanExact?.ToDouble() ?? double.NaN;
            IsExact = true;
            IsValid = true;
        }

        /// <summary>
        /// double 각도. RadianDouble면 라디안, FixedPi면 π 계수로 읽는다. 정확값은 없다.
        /// </summary>
        public void UpdateByAngle(double value, AngleMode mode)
        {
            double radian = mode == AngleMode.FixedPi ? value * Math.PI : value;
            _sinExact = _cosExact = _tanExact = null;
            // Kept in [0, 360) for PointQuadrant. For example, -π/2 gives 270.
            _degree = (radian * 180.0 / Math.PI % 360.0 + 360.0) % 360.0;
            Sin = Math.Sin(radian);
            Cos = Math.Cos(radian);
            Tan = Math.Tan(radian);
            IsExact = false;
            IsValid = double.IsFinite(Sin) && double.IsFinite(Cos);
        }

        private static INumberSystem SinOfStep(int k)
        {
            int r = k % 12;
            return Signed(k < 12 ? 1 : -1, SinSteps[r <= 6 ? r : 12 - r]);
        }

        private static INumberSystem Signed(int sign, (Rational Coefficient, INumberSystem? Factor) step)
        {
            Rational coefficient = sign < 0 ? step.Coefficient.Negate() : step.Coefficient;
            return step.Factor is null ? coefficient : new NumberProduct(coefficient, step.Factor).Simplify();
        }
    }
}
