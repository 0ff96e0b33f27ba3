using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;
using Trigonometry;
using System.Windows;

using NumberSystem;

namespace UnitCircleAnalyzer
{
    /// <summary>
    /// 특수각 버튼 ViewModel
    /// </summary>
    public sealed partial class SpecialAngleButtonVm : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// π 배율
        /// </summary>
        public Rational PiCoefficient
        {
            get;
            init;
        }
        /// <summary>
        /// 선택 여부
        /// </summary>
        [ObservableProperty] private bool isSelected = false;
        /// <summary>
        /// 라디안 시각화
        /// </summary>
        public FrameworkElement? RadianVisual { get; init; } = null;
        /// <summary>
        /// 도 시각화
        /// </summary>
        public FrameworkElement? DegreeVisual { get; init; } = null;
        /// <summary>
        /// 사용 가능 여부
        /// </summary>
        public bool IsEnabled { get; init; } = true;
    }

    public enum TrigFunctionKind
    {
        Sin,
        Cos,
        Tan
    }

    /// <summary>
    /// 삼각함수 버튼 ViewModel
    /// </summary>
    public sealed partial class FunctionButtonVm : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 삼각함수 종류
        /// </summary>
        public TrigFunctionKind Kind { get; init; }
        [ObservableProperty] private bool isSelected = false;

        /// <summary>
        /// 표시 라벨
        /// </summary>
        public string Label { get; init; } = "";
    }
    
    
    /// <summary>
    /// 각도 조작과 관련된 TrigGraphViewModel 부분클래스.
    /// </summary>
    public partial class TrigGraphViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 도 단위 입력 여부
        /// </summary>
        [ObservableProperty] private bool isDegreeAngleInput;

        /// <summary>
        /// 라디안 단위 입력 여부
        /// </summary>
        public bool IsRadianAngleInput { get => !IsDegreeAngleInput; set { if (value) IsDegreeAngleInput = false; } }

        /// <summary>
        /// IsRadianAngleInput has no field of its own, so its change notice is raised here whenever
        /// the degree flag changes. Setting it to false does nothing; only true switches the mode.
        /// </summary>
        partial void OnIsDegreeAngleInputChanged(bool value) => OnPropertyChanged(nameof(IsRadianAngleInput));

        /// <summary>
        /// 현재 선택된 삼각함수 종류
        /// </summary>
        [ObservableProperty] private TrigFunctionKind selectedFunction = TrigFunctionKind.Sin;

        /// <summary>
        /// 특수각 버튼 묶음
        /// </summary>
        public ObservableCollection<SpecialAngleButtonVm> SpecialAngleButtons { get; } = new();

        /// <summary>
        /// 함수 버튼 묶음
        /// </summary>
        public ObservableCollection<FunctionButtonVm> FunctionButtons { get; } = new();

        /// <summary>
        /// 현재 각도의 삼각함수 값 계산기
        /// </summary>
        public CoordinateTrig CurrentTrig { get; } = new();

        /// <summary>
        /// 선택된 라디안(그래프 표시용 double)
        /// </summary>
        public double SelectedRadian { get; private set; } = 0.0;

        /// <summary>
        /// 각도 선택 여부
        /// </summary>
        public bool HasSelection { get; private set; } = false;

        /// <summary>
        /// 그래프 표시 x 범위
        /// </summary>
        public double VisibleXStart { get; set; }
        public double VisibleXEnd { get; set; }

        public event EventHandler? FunctionChanged;
        public event EventHandler? SelectionChanged;

        /// <summary>
        /// 선택된 각도의 π 계수(근사 각도면 null)
        /// </summary>
        public Rational? SelectedPiCoefficient { get; private set; } = null;

        /// <summary>
        /// 특수각 버튼 선택: 회원 전용 기능 안내
        /// </summary>
        [RelayCommand]
        private void SelectAngle(SpecialAngleButtonVm? btn)
        {
            if (btn == null) return;
            MessageBox.Show("회원 전용 기능입니다.", "기능 제한", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 정확한 π 계수로 각도 적용
        /// </summary>
        private void ApplyExactAngle(Rational piCoefficient)
        {
            CurrentTrig.UpdateByAngle(piCoefficient, Trigonometry.AngleMode.FixedPi);

            // This double is for the graph only. For example, a coefficient of 1/6 gives about
            // 0.5236.
            SelectedRadian = piCoefficient.ToDouble() * Math.PI;
            SelectedPiCoefficient = piCoefficient;

            HasSelection = true;
            // Buttons hold normalized coefficients, so the coefficient is normalized before it is
            // compared with them.
            UpdateSpecialAngleSelection(Angle.NormalizeRadianPi(piCoefficient));
            // The event fires after every field is set, so handlers see a consistent selection.
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 15도 간격 특수각에 가까우면 정확한 pi 계수로,
        /// 그렇지 않은 클릭 지점은 라디안 double로 적용.
        /// </summary>
        public void SelectFromCircleClick(double clickedX, double clickedY)
        {
            // Atan2(0, 0) returns 0, so without this check a click at the centre would select 0°.
            if (Math.Abs(clickedX) < 1e-9 && Math.Abs(clickedY) < 1e-9) return;

            double radian = Math.Atan2(clickedY, clickedX);
            double degreeRaw = radian * 180.0 / Math.PI;
            // Atan2 returns (-180°, 180°], so the angle is shifted into [0°, 360°). For example,
            // -90° becomes 270°.
            if (degreeRaw < 0) degreeRaw += 360.0;

            // 특수각(15도)에 근접하면 정확한 pi 계수 맷핑.
            double snapped = Math.Round(degreeRaw / 15.0) * 15.0;
            // Special angles sit 15° apart, so a ±5° window never reaches a midpoint and the
            // rounding mode has no effect. For example, 33° rounds to 30° (3° off) and is taken
            // exactly, but 38° rounds to 45° (7° off) and falls through.
            if (Math.Abs(degreeRaw - snapped) <= 5.0)
            {
                // A click just below 360°, such as 358°, snaps to 360°, and % 360 folds it to 0°.
                SpecialAngleTrigonometry special = SpecialAngleTrigonometry.FromDegree((long)snapped % 360L);
                if (special.IsValid)
                {
                    ApplyExactAngle(special.NormalizedPiCoefficient);
                    return;
                }
            }

            // 그 외 지점은 근사 라디안으로 적용.
            ApplyApproxAngle(degreeRaw * Math.PI / 180.0);
        }

        /// <summary>
        /// 특수각 버튼 목록 생성
        /// </summary>
        private void RebuildSpecialAngleButtons()
        {
            // The list is cleared first so that a rebuild does not add duplicate buttons.
            SpecialAngleButtons.Clear();
            foreach (SpecialAngleTrigonometry s in SpecialAngleTrigonometry.AllSpecialAngles())
            {
                var combined = s.NormalizedPiCoefficient * new Pi();

                FrameworkElement radianVisual = combined.ToCanvas(fontSize:14, decimalPlaces: 2);
                // In a verbatim interpolated string, doubled braces are literal braces. For
                // example, 30 renders as (30^{\circ}).
                FrameworkElement degreeVisual = LaTexRenderer.Render($@"({s.NormalizedDegree}^{{\circ}})", fontSize: 11, decimalPlaces:2);
                SpecialAngleButtons.Add(new SpecialAngleButtonVm
                {
                    RadianVisual = radianVisual,
                    DegreeVisual = degreeVisual,
                    PiCoefficient = s.NormalizedPiCoefficient
                });
            }
        }

        /// <summary>
        /// π 계수를 문자열로 표시
        /// </summary>
        private static string FormatPiCoefficient(Rational coeff)
        {
            BigInteger n = coeff.Numerator;
            BigInteger d = coeff.Denominator;
            if (n == 0) return "0";

            // A numerator of 1 drops the factor. For example, 1/6 gives "π/6", 3/4 gives "3π/4"
            // and 2 gives "2π".
            string num = n == 1 ? "π" : $"{n}π";

            return d == 1 ? num : $"{num}/{d}";
        }

        /// <summary>
        /// 입력값으로 각도 선택
        /// </summary>
        public void SelectAngleFromValue(
        INumberSystem angleValue,
        bool isDegreeMode)
        {
            if (angleValue == null)
                return;

            // The type checks below look at the simplified form, not the raw input.
            INumberSystem simplified = angleValue.Simplify();

            if (isDegreeMode)
            {
                // Only a rational degree value can be a special angle. Anything else, or an
                // unlisted rational such as 10°, is converted to radians as an approximation.
                if (simplified is Rational degreeRational)
                {
                    SpecialAngleTrigonometry special =
                        SpecialAngleTrigonometry.FromDegree(degreeRational);

                    if (special.IsValid)
                    {
                        ApplyExactAngle(special.NormalizedPiCoefficient);
                        return;
                    }
                }

                // 특수각이 아니면 근사값으로 반영한다.
                ApplyApproxAngle(simplified.ToDouble() * Math.PI / 180.0);
                return;
            }

            // In radian mode, a rational multiple of π is kept exact. For example, 3π/4 gives the
            // coefficient 3/4.
            if (TryGetPiCoefficient(
                    simplified,
                    out Rational picoeff))
            {
                ApplyExactAngle(picoeff);
                return;
            }

            // Zero has no π factor but is still exact. Any other plain number, such as 1, is taken
            // as approximate radians.
            if (simplified.IsZero)
            {
                ApplyExactAngle(Rational.Zero);
                return;
            }

            ApplyApproxAngle(
                simplified.ToDouble());
        }
        /// <summary>
        /// 값이 유리수 × π 형태면 그 계수를 구한다.
        /// </summary>
        private static bool TryGetPiCoefficient(
        INumberSystem value,
        out Rational coefficient)
        {
            // pi 자체만 들어온 경우.
            if (value is Pi)
            {
                coefficient = Rational.One;
                return true;
            }

            // 유리계수 × pi 형태.
            if (value is NumberProduct product)
            {
                IReadOnlyList<INumberSystem> nonRational =
                    product.WithoutRationalCoefficient();

                // This matches only when π is the single factor left after the rational
                // coefficient is taken out.
                if (nonRational.Count == 1 &&
                    nonRational[0] is Pi)
                {
                    coefficient =
                        product.GetRationalCoefficient();

                    return true;
                }
            }

            // Callers must not read the coefficient when this returns false.
            coefficient = null!;
            return false;
        }

        private void ApplyApproxAngle(double radian)
        {
            CurrentTrig.UpdateByAngle(radian, Trigonometry.AngleMode.RadianDouble);

            SelectedRadian = radian;
            SelectedPiCoefficient = null;
            HasSelection = true;
            // Passing null clears the selection on every special-angle button.
            UpdateSpecialAngleSelection(null);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateSpecialAngleSelection(Rational? piCoefficient)
        {
            foreach (var button in SpecialAngleButtons)
            {
                button.IsSelected = piCoefficient is not null && button.PiCoefficient.Equals(piCoefficient);
            }
        }
    }
}
