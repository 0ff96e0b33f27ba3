/*
 * Drives a unit-circle window: a coordinate plane draws the circle as two half-curves, and a
 * transparent overlay canvas on top holds every shape that depends on the selected angle. An angle
 * is selected in the view model in one of two ways: by clicking the circle, or by typing an
 * expression into AngleBox and pressing Enter. Each selection raises SelectionChanged, which calls
 * Update. Update re-lays out the plane, redraws the overlay (guide rays, sector, triangle, labels)
 * and rebuilds the side panel, where sin, cos and tan each appear as a chain of LaTeX steps ending
 * in a value. _lastRawDegreeInput is set in ApplyAngleInput just before the selection call and
 * cleared at the end of Update, so only that Update sees the typed degree. Layout is also rerun on
 * Loaded and ContentRendered, because before then the container reports no usable size.
 */
using UnitCircleAnalyzer;
using NumberSystem;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Trigonometry;
using CoordinatePlane = DrawGraph.CoordinatePlane;
using FunctionData = DrawGraph.FunctionData;
using PlottedFunction = DrawGraph.PlottedFunction;
using MathCalc;

namespace UnitCircleAnalyzer
{
    public partial class MainWindow : Window
    {
        #region Constants

        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator on any system locale, which matters
        /// because the text is fed into LaTeX.
        /// </summary>
        private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Release-to-press distance in pixels. Because the check uses a strict greater-than, a
        /// move of exactly 5 px still counts as a click.
        /// </summary>
        private const double CircleClickDistanceThreshold = 5.0;
        /// <summary>
        /// Press position in plane coordinates, stored by the MouseLeftButtonDown handler and
        /// compared on release.
        /// </summary>
        private Point _circleMouseDownPosition;
        private const double PiConst = Math.PI;
        private const double TwoPi = 2 * Math.PI;
        /// <summary>
        /// Shared size for every LaTeX and text label on the overlay and in the side panel.
        /// </summary>
        private const double TrigFontSize = 18;

        #endregion

        #region Fields

        /// <summary>
        /// Keeps at most three decimals and drops trailing zeros, e.g. 0.5000m gives "0.5" and
        /// 1.23456m gives "1.235".
        /// </summary>
        private static string FormatDecimal(decimal value) => value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// BigInteger.DivRem truncates toward zero, so a negative remainder means the quotient must
        /// step down by one to become a floor. For example, -7 / 2 gives q = -3 and r = -1, so the
        /// result is -4.
        /// </summary>
        private static System.Numerics.BigInteger FloorDiv(System.Numerics.BigInteger a, System.Numerics.BigInteger b)
        {
            var q = System.Numerics.BigInteger.DivRem(a, b, out var r);
            if (r < 0) q -= 1;
            return q;
        }

        /// <summary>
        /// Also set as DataContext. Its SelectionChanged event drives every redraw in this window.
        /// </summary>
        private readonly TrigGraphViewModel _vm = new();

        /// <summary>
        /// Marked non-null with null! because the constructor assigns it before any other use.
        /// </summary>
        private CoordinatePlane _unitCirclePlane = null!;
        private Canvas _unitOverlay = null!;

        private double? _lastRawDegreeInput;

        #endregion

        #region Constructor

        public MainWindow()
        {
            // Must run first so that UnitCircleContainer, AngleBox and TrigValuesSideHost exist
            // before the constructor touches them.
            InitializeComponent();

            DataContext = _vm;

            // The 400×400 size and centered origin are only a start. RecomputeLayout later resizes
            // the plane to the container.
            _unitCirclePlane = new CoordinatePlane(400, 400, new Point(200, 200))
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            _unitCirclePlane.HideGuideLine();

            // IsHitTestVisible is false so mouse presses pass through the overlay to the plane
            // underneath, whose handlers select the angle.
            _unitOverlay = new Canvas
            {
                IsHitTestVisible = false,
                Background = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            // The plane is added before the overlay so the overlay renders on top of the circle
            // curves.
            UnitCircleContainer.Children.Add(_unitCirclePlane);
            UnitCircleContainer.Children.Add(_unitOverlay);

            // The circle is plotted as y = sqrt(1-x^2) and y = -sqrt(1-x^2) over [-1, 1], because
            // each plotted function is single-valued in x.
            var posCircle = new FunctionData(
                expression: "sqrt(1-x^2)",
                xmin: -1,
                xmax: 1,
                samplingMode: DrawGraph.FunctionSamplingMode.FunctionValue);

            var negCircle = new FunctionData(
                expression: "-sqrt(1-x^2)",
                xmin: -1,
                xmax: 1,
                samplingMode: DrawGraph.FunctionSamplingMode.FunctionValue);

            _unitCirclePlane.Functions.Add(
                new PlottedFunction(posCircle, Brushes.Black, 1.5));

            _unitCirclePlane.Functions.Add(
                new PlottedFunction(negCircle, Brushes.Black, 1.5));

            // Marker placement on click is turned off because a click on this plane selects an
            // angle instead.
            _unitCirclePlane.Options.AddMarkerOnClick = false;

            _unitCirclePlane.MouseLeftButtonDown += (_, e) =>
            {
                _circleMouseDownPosition = e.GetPosition(_unitCirclePlane);
            };

            // MouseLeftButtonDown 시점의 위치(x, y) 저장.

            _unitCirclePlane.MouseLeftButtonUp += (_, e) =>
            {
                var upPos = e.GetPosition(_unitCirclePlane);

                double dist = (upPos - _circleMouseDownPosition).Length;

                // 5 px 이상 움직였으면 드래그 → 각도 선택 스킵
                if (dist > CircleClickDistanceThreshold)
                    return;

                // Converts the release point from pixels to math coordinates; the view model
                // derives the angle from that (x, y).
                var mp = _unitCirclePlane.ToMathPoint(upPos);

                _vm.SelectFromCircleClick(mp.X, mp.Y);
            };

            // Every selection change rebuilds both the overlay and the side panel.
            _vm.SelectionChanged += (_, _) => Update();

            // At this point the container has no size yet, so RecomputeLayout returns early. The
            // side panel is still built from the initial view-model state.
            Update();

            Loaded += (_, _) => RecomputeLayout();

            ContentRendered += (_, _) => RecomputeLayout();

            // Applies Util's numeric-input restriction to the angle editor.
            Util.RestrictToNumericInput(AngleBox);
        }

        #endregion

        #region Update Logic

        /// <summary>
        /// Order matters. Layout, which also redraws the overlay, and the side panel both run
        /// before _lastRawDegreeInput is cleared, because the panel reads it through
        /// GetOriginalDegree.
        /// </summary>
        private void Update()
        {
            RecomputeLayout();
            UpdateTrigValuesPanel();
            _lastRawDegreeInput = null;
        }

        private void RecomputeLayout()
        {
            double containerW = UnitCircleContainer.ActualWidth;
            double containerH = UnitCircleContainer.ActualHeight;

            // Sizes under 40 px, including the zero size before the first layout pass, leave the
            // plane and overlay untouched with their previous drawing.
            if (containerW < 40 || containerH < 40)
                return;

            // margin is the pixel length of one math unit, set to the short side divided by 2.6.
            // For a 520×400 container one unit is about 153.8 px, so the label ring at radius 1.32
            // sits about 203 px from the centre, past the 200 px half-height. That is why labels
            // are clamped later.
            double margin = Math.Min(containerW, containerH) / 2.6;

            _unitCirclePlane.Width = containerW;
            _unitCirclePlane.Height = containerH;

            _unitOverlay.Width = containerW;
            _unitOverlay.Height = containerH;

            _unitCirclePlane.XCanvasInterval = margin;
            _unitCirclePlane.YCanvasInterval = margin;

            _unitCirclePlane.Origin = new Point(
                containerW / 2.0,
                containerH / 2.0);

            // Runs before the overlay redraw, because every overlay point is converted through the
            // plane's current mapping.
            _unitCirclePlane.UpdateCoordinate();

            RedrawUnitCircleOverlay();
        }

        /// <summary>
        /// Rebuilds the overlay from an empty canvas on every call. Guide rays, the sector and the
        /// axis dots are drawn first; the triangle and its labels are added only for a valid
        /// selection.
        /// </summary>
        private void RedrawUnitCircleOverlay()
        {
            _unitOverlay.Children.Clear();

            AddSpecialAngleGuideLines();
            AddAngleSector();

            AddAxisRadiusDot(new Point(1, 0));
            AddAxisRadiusDot(new Point(-1, 0));
            AddAxisRadiusDot(new Point(0, 1));
            AddAxisRadiusDot(new Point(0, -1));

            if (!_vm.HasSelection || !_vm.CurrentTrig.IsValid)
                return;

            double cos = _vm.CurrentTrig.Cos;
            double sin = _vm.CurrentTrig.Sin;

            // The triangle's three vertices are the origin, the foot (cos, 0) on the x-axis and
            // the tip (cos, sin) on the circle.
            var originScreen = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            var footScreen = _unitCirclePlane.ToScreenPoint(new Point(cos, 0));
            var tipScreen = _unitCirclePlane.ToScreenPoint(new Point(cos, sin));

            Brush cosBrush = Brushes.Black;
            Brush sinBrush = Brushes.Red;
            Brush hypoBrush = Brushes.Blue;

            // ★ 빗변(hypotenuse)을 먼저 그려서 바디(cos·sin 다리)가 위에 오도록.

            _unitOverlay.Children.Add(new Line
            {
                X1 = originScreen.X,
                Y1 = originScreen.Y,
                X2 = tipScreen.X,
                Y2 = tipScreen.Y,
                Stroke = hypoBrush,
                StrokeThickness = 3
            });

            // The cos leg runs along the x-axis from the origin to the foot.
            _unitOverlay.Children.Add(new Line
            {
                X1 = originScreen.X,
                Y1 = originScreen.Y,
                X2 = footScreen.X,
                Y2 = footScreen.Y,
                Stroke = cosBrush,
                StrokeThickness = 3
            });

            // The sin leg rises vertically from the foot to the tip.
            _unitOverlay.Children.Add(new Line
            {
                X1 = footScreen.X,
                Y1 = footScreen.Y,
                X2 = tipScreen.X,
                Y2 = tipScreen.Y,
                Stroke = sinBrush,
                StrokeThickness = 3
            });

            // Right-angle mark at the foot
            AddRightAngleMark(footScreen, cos, sin);

            // Dot at tip
            _unitOverlay.Children.Add(Util.MakeDot(tipScreen, Brushes.Black, 4));

            // Sin label (vertical leg)
            var sinLabelEl = CreateLaTeXElement(AngleLabelLaTeX(TrigFunctionKind.Sin));
            // Anchors at the middle of the sin leg. The label goes right when cos >= 0, which
            // keeps it on the side of the leg away from the origin.
            var sinTopMid = new Point(footScreen.X, (footScreen.Y + tipScreen.Y) / 2);
            bool sinToRight = cos >= 0;
            AddLegLabelHorizontal(sinTopMid, sinLabelEl, sinToRight);

            // Cos label (bottom side)
            var cosLabelEl = CreateLaTeXElement(AngleLabelLaTeX(TrigFunctionKind.Cos));
            // Anchors at the middle of the cos leg. Degrees up to 180 put the label below the
            // axis, e.g. 120° below and 210° above, so it sits opposite the tip.
            var cosBottomMid = new Point((originScreen.X + footScreen.X) / 2, originScreen.Y);
            double normalizedDegree = Util.RadianToNormalizedDegree(_vm.SelectedRadian);
            bool cosBelow = normalizedDegree <= 180.0;
            AddLegLabelVertical(cosBottomMid, cosLabelEl, cosBelow);

            var coordLabel = BuildCoordinateLabel();

            // 라벨 크기 측정 후 사분면별 배치.
            coordLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // By default the label goes 8 px right of the tip and rests 4 px above it. First,
            // Second and Third use that default. Fourth and Fifth move it 80 px left, and Fifth
            // and Sixth drop it so its bottom is 60 px below the tip. Any other value leaves Left
            // and Top unset.
            var q = _vm.CurrentTrig.PointQuadrant;

            switch (q)
            {
                case Quadrant.Third:
                    Canvas.SetLeft(coordLabel, tipScreen.X + 8);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height - 4);
                    break;
                case Quadrant.Fourth:
                    Canvas.SetLeft(coordLabel, tipScreen.X - 80);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height - 4);
                    break;
                case Quadrant.Fifth:
                    Canvas.SetLeft(coordLabel, tipScreen.X - 80);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height + 60);
                    break;
                case Quadrant.Sixth:
                    Canvas.SetLeft(coordLabel, tipScreen.X + 8);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height + 60);
                    break;
                case Quadrant.First:
                    Canvas.SetLeft(coordLabel, tipScreen.X + 8);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height - 4);
                    break;
                case Quadrant.Second:
                    Canvas.SetLeft(coordLabel, tipScreen.X + 8);
                    Canvas.SetTop(coordLabel, tipScreen.Y - coordLabel.DesiredSize.Height - 4);
                    break;
            }

            _unitOverlay.Children.Add(coordLabel);
        }

        /// <summary>
        /// Each special angle gets a thin gray ray out to radius 1.12, plus a label at radius 1.32
        /// made of its π form and a red degree value. The label is skipped when that angle is the
        /// current selection, since the sector label already shows it.
        /// </summary>
        private void AddSpecialAngleGuideLines()
        {
            var originScreen = _unitCirclePlane.ToScreenPoint(new Point(0, 0));
            var selectedCoefficient = _vm.SelectedPiCoefficient;

            foreach (var special in SpecialAngleTrigonometry.AllSpecialAngles())
            {
                var normalized = special.NormalizedPiCoefficient;
                // The normalized π coefficient becomes radians; for example 1/6 gives about
                // 0.5236.
                double theta = normalized.ToDouble() * PiConst;

                // 안쪽 끝점(짧은 솔리드 선의 끄트머리)
                var tipMath = new Point(1.12 * Math.Cos(theta), 1.12 * Math.Sin(theta));
                var tipScreen = _unitCirclePlane.ToScreenPoint(tipMath);

                _unitOverlay.Children.Add(new Line
                {
                    X1 = originScreen.X,
                    Y1 = originScreen.Y,
                    X2 = tipScreen.X,
                    Y2 = tipScreen.Y,
                    Stroke = Brushes.DarkGray,
                    StrokeThickness = 1
                });

                // 선택 각도와 동일하면 라벨 생략
                if (selectedCoefficient is not null && Angle.NormalizeRadianPi(selectedCoefficient).Equals(normalized))
                    continue;

                // 라벨: 선의 바깥 끝(tip)보다 바깥쪽 반지름에 위치
                var labelMath = new Point(1.32 * Math.Cos(theta), 1.32 * Math.Sin(theta));
                var labelScreen = _unitCirclePlane.ToScreenPoint(labelMath);

                var piLabelEl = (normalized * new NumberSystem.Pi()).ToCanvas(TrigFontSize);
                // Doubled braces in the interpolated string give literal braces, so 45 becomes
                // "45^{\circ}".
                var degreeLabelEl = NumberSystem.LaTexRenderer.Render($"{special.NormalizedDegree}^{{\\circ}}", TrigFontSize, brush: Brushes.Red);

                var combinedPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center
                };
                combinedPanel.Children.Add(piLabelEl);
                degreeLabelEl.Margin = new Thickness(7, 0, 0, 0);
                
                combinedPanel.Children.Add(degreeLabelEl);

                combinedPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // By default the label is centered on its point on the 1.32 ring.
                double left = labelScreen.X - combinedPanel.DesiredSize.Width  / 2;
                double top  = labelScreen.Y - combinedPanel.DesiredSize.Height / 2;

                // Axis angles would have their labels sit on the axis lines, so each gets its own
                // offset: 0° goes up and right, 90° right, 180° below and 270° left. The 1e-9
                // tolerance absorbs floating-point noise in the degree value.
                if (Math.Abs(special.NormalizedDegree) < 1e-9)
                {
                    left = labelScreen.X + 10;
                    top  = labelScreen.Y - combinedPanel.DesiredSize.Height - 14;
                }
                else if (Math.Abs(special.NormalizedDegree - 90) < 1e-9)
                {
                    left = labelScreen.X + 12;
                    top  = labelScreen.Y - combinedPanel.DesiredSize.Height / 2;
                }
                else if (Math.Abs(special.NormalizedDegree - 180) < 1e-9)
                {
                    left = labelScreen.X - combinedPanel.DesiredSize.Width  / 2;
                    top  = labelScreen.Y + 12;
                }
                else if (Math.Abs(special.NormalizedDegree - 270) < 1e-9)
                {
                    left = labelScreen.X - combinedPanel.DesiredSize.Width - 12;
                    top  = labelScreen.Y - combinedPanel.DesiredSize.Height / 2;
                }

                // 캔버스 영역 밖으로 잘리지 않도록 보정
                double maxLeft = Math.Max(2, _unitOverlay.Width  - combinedPanel.DesiredSize.Width  - 2);
                double maxTop  = Math.Max(2, _unitOverlay.Height - combinedPanel.DesiredSize.Height - 2);
                left = Math.Clamp(left, 2, maxLeft);
                top  = Math.Clamp(top,  2, maxTop);

                Canvas.SetLeft(combinedPanel, left);
                Canvas.SetTop(combinedPanel, top);

                _unitOverlay.Children.Add(combinedPanel);
            }
        }

        /// <summary>
        /// Marks one of the four points where the circle crosses the axes.
        /// </summary>
        private void AddAxisRadiusDot(Point mathPoint)
        {
            var screen = _unitCirclePlane.ToScreenPoint(mathPoint);

            _unitOverlay.Children.Add(
                Util.MakeDot(screen, Brushes.Black, 4));
        }

        /// <summary>
        /// Draws an 8 px corner at the foot, pointing into the triangle. cosSign turns back toward
        /// the origin, and sinSign turns toward the tip in screen y, which grows downward. With cos
        /// and sin both positive, the corner is at (foot.X-8, foot.Y-8).
        /// </summary>
        private void AddRightAngleMark(Point footPoint, double cos, double sin)
        {
            double sinSign = sin >= 0 ? -1 : 1;
            double cosSign = cos >= 0 ? -1 : 1;

            var line = new Polyline
            {
                Points = new PointCollection
                {
                    new Point(footPoint.X + cosSign * 8, footPoint.Y),
                    new Point(footPoint.X + cosSign * 8, footPoint.Y + sinSign * 8),
                    new Point(footPoint.X, footPoint.Y + sinSign * 8)
                },

                Stroke = Brushes.Gray,
                StrokeThickness = 1
            };

            _unitOverlay.Children.Add(line);
        }

        /// <summary>
        /// Plain-text counterpart of AddLegLabelHorizontal: a semibold TextBlock placed 6 px to one
        /// side of the midpoint and centered vertically on it.
        /// </summary>
        private void AddLegLabel(Point midpoint, string text, Brush color, bool offsetRight)
        {
            var tb = new TextBlock
            {
                Text = text,
                FontSize = TrigFontSize,
                Foreground = color,
                FontWeight = FontWeights.SemiBold
            };

            tb.Measure(
                new Size(
                    double.PositiveInfinity,
                    double.PositiveInfinity));

            // On the left side, the label's own width is subtracted so its right edge ends 6 px
            // before the midpoint.
            double offset = offsetRight ? 6 : -tb.DesiredSize.Width - 6;

            Canvas.SetLeft(tb, midpoint.X + offset);
            Canvas.SetTop(tb, midpoint.Y - tb.DesiredSize.Height / 2);

            _unitOverlay.Children.Add(tb);
        }

        /// <summary>
        /// Places an element 6 px to the right or left of the anchor, centered vertically on it.
        /// </summary>
        private void AddLegLabelHorizontal(Point anchor, FrameworkElement label, bool toRight)
        {
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double offset = toRight ? 6 : -label.DesiredSize.Width - 6;
            Canvas.SetLeft(label, anchor.X + offset);
            Canvas.SetTop(label, anchor.Y - label.DesiredSize.Height / 2);
            _unitOverlay.Children.Add(label);
        }

        /// <summary>
        /// Centers an element horizontally on the anchor and places it 6 px below or above it.
        /// </summary>
        private void AddLegLabelVertical(Point anchor, FrameworkElement label, bool below)
        {
            label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double offset = below ? 6 : -label.DesiredSize.Height - 6;
            Canvas.SetLeft(label, anchor.X - label.DesiredSize.Width / 2);
            Canvas.SetTop(label, anchor.Y + offset);
            _unitOverlay.Children.Add(label);
        }
        
        /// <summary>
        /// Fills a wedge from the positive x-axis counterclockwise to the selected angle, with
        /// radius radiusFraction in math units (0.2 by default). The angle's label sits just
        /// outside the wedge's middle.
        /// </summary>
        private void AddAngleSector(double radiusFraction = 0.20)
        {
            if (!_vm.HasSelection)
                return;

            // C# % keeps the sign of the dividend, so a negative angle is shifted up by one turn:
            // -π/2 becomes about 4.712, which is drawn as 270°.
            double rad = _vm.SelectedRadian % TwoPi;

            if (rad < 0) rad += TwoPi;

            // Zero, and any whole number of turns, draws nothing, because the arc's start and end
            // points would coincide.
            if (rad < 1e-9)
                return;

            double mathRadius = radiusFraction;
            // XCanvasInterval is pixels per math unit, so 0.2 units at 150 px per unit gives a 30
            // px radius.
            double screenRadius = mathRadius * _unitCirclePlane.XCanvasInterval;

            var center = _unitCirclePlane.ToScreenPoint(new Point(0, 0));

            var start = _unitCirclePlane.ToScreenPoint(new Point(mathRadius, 0));

            var end = _unitCirclePlane.ToScreenPoint(
                new Point(
                    mathRadius * Math.Cos(rad),
                    mathRadius * Math.Sin(rad)));

            // ArcSegment takes the shorter arc unless IsLargeArc is set, so any angle above π
            // needs the large-arc flag.
            bool bigArc = rad > Math.PI;

            // The figure goes from the centre along the x-axis to start, arcs to end and closes
            // back to the centre, which makes a filled pie slice.
            var figure = new PathFigure
            {
                StartPoint = center,
                IsClosed = true
            };

            figure.Segments.Add(new LineSegment(start, true));

            figure.Segments.Add(
                new ArcSegment(
                    end,
                    new Size(screenRadius, screenRadius),
                    0,
                    bigArc,
                    SweepDirection.Counterclockwise,
                    true));

            var geom = new PathGeometry();

            geom.Figures.Add(figure);

            var path = new Path
            {
                Data = geom,

                Fill = new SolidColorBrush(
                    Color.FromArgb(110, 255, 0, 0)),

                Stroke = Brushes.Red,
                StrokeThickness = 2
            };

            _unitOverlay.Children.Add(path);

            // The label sits at half the angle, at radius 0.28, just beyond the wedge's edge.
            double labelAngle = rad / 2.0;
            double labelRadius = mathRadius + 0.08;

            var labelMath = new Point(
                labelRadius * Math.Cos(labelAngle),
                labelRadius * Math.Sin(labelAngle));

            var labelScreen = _unitCirclePlane.ToScreenPoint(labelMath);

            FrameworkElement angleLabel;
            // A rational π coefficient is shown as a π multiple; otherwise the radian value is
            // printed as a decimal.
            if (_vm.SelectedPiCoefficient is { } coef)
            {
                angleLabel = (coef * new NumberSystem.Pi()).ToCanvas(TrigFontSize);
            }
            else
            {
                angleLabel = LaTexRenderer.Render(DecimalText(_vm.SelectedRadian), TrigFontSize, padding: 1);
            }

            angleLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(angleLabel, labelScreen.X - angleLabel.DesiredSize.Width / 2);
            Canvas.SetTop(angleLabel, labelScreen.Y - angleLabel.DesiredSize.Height / 2);
            _unitOverlay.Children.Add(angleLabel);
        }

        /// <summary>
        /// Inserts a fraction control at the math editor's focused segment. Nothing happens if no
        /// segment is focused or its Tag is not a MathBox.
        /// </summary>
        private void InsertAngleFraction_Click(object sender, RoutedEventArgs e)
        {
            // `is var pair` always matches; the null test that follows is the real guard.
            if (MathEditorState.FocusedSegment is var pair && pair is not null
                && pair.Tag is MathBox box)
            {
                box.InsertControlAt(pair, new FractionControl());
            }
        }

        private void InsertAnglePi_Click(object sender, RoutedEventArgs e)
        {
            if (MathEditorState.FocusedSegment is var pair && pair is not null
                && pair.Tag is MathBox box)
            {
                box.InsertTextAt(pair, "π");
            }
        }

        /// <summary>
        /// Enter is marked handled so the editor does not process it as well.
        /// </summary>
        private void AngleBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            e.Handled = true;
            ApplyAngleInput();
        }

        private void ApplyAngleInput()
        {
            try
            {
                string text = AngleBox.ToExpression();
                var value = NumberSystem.NumberExpressionParser.Parse(text);
                // The typed degree number (e.g. 750) is stored before the selection so that
                // GetOriginalDegree can report it instead of a value recomputed from radians.
                // Update then clears it.
                if (_vm.IsDegreeAngleInput)
                    _lastRawDegreeInput = value.ToDouble();
                _vm.SelectAngleFromValue(value, _vm.IsDegreeAngleInput);
                AngleBox.Clear();
                AngleBox.FocusFirst();
            }
            catch (MathCalc.MathInputException ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "입력 오류",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
            catch (FormatException ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "수식 오류",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // Any other failure is also reported in a warning box. Every catch skips the Clear
                // call, so the user's text stays in the box for correction.
                System.Windows.MessageBox.Show(ex.Message, "각도 계산 오류",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
            }
        }

        private FrameworkElement BuildCoordinateLabel()
        {
            // Produces "(cos, sin)" with a thin LaTeX space after the comma, using exact values
            // where TrigValueLaTeX can.
            string latex = @"\left(" + TrigValueLaTeX(TrigFunctionKind.Cos) + @",\;" + TrigValueLaTeX(TrigFunctionKind.Sin) + @"\right)";

            return CreateLaTeXElement(latex);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the link's URI in its default handler.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private static FrameworkElement CreateLaTeXElement(string latex, double padding = 2)
        {
            var canvas = LaTexRenderer.Render(latex, TrigFontSize, padding, null);
            canvas.VerticalAlignment = VerticalAlignment.Center;
            return canvas;
        }

        /// <summary>
        /// Any kind other than Sin or Cos renders as tan.
        /// </summary>
        private static string FunctionLaTeX(TrigFunctionKind kind) => kind switch
        {
            TrigFunctionKind.Sin => "\\mathrm{sin}",
            TrigFunctionKind.Cos => "\\mathrm{cos}",
            _ => "\\mathrm{tan}",
        };

        private static string PiMultipleLaTeX(Rational coefficient) => (coefficient * new NumberSystem.Pi()).ToLaTeX();

        /// <summary>
        /// A value within 1e-9 of an integer prints as that integer, so 2.0000000001 gives "2".
        /// Anything else keeps up to three decimals, so 1.5708 gives "1.571".
        /// </summary>
        private static string DecimalText(double value, string format = "0.###")
        {
            double r = Math.Round(value);
            return Math.Abs(value - r) < 1e-9
                ? r.ToString("0", Inv)
                : value.ToString(format, Inv);
        }

        private static string DegreeNumberLaTeX(double degree) => DecimalText(degree) + "^{\\circ}";

        /// <summary>
        /// Negative cycle counts are wrapped in parentheses so they read as "\times(-2)" rather
        /// than "\times-2".
        /// </summary>
        private static string CycleText(double cycle)
        {
            var inner = DecimalText(cycle);
            return cycle < 0 ? "(" + inner + ")" : inner;
        }

        /// <summary>
        /// Prefers the symbolic value for a π-based angle with an exact result, and otherwise
        /// formats the double approximation.
        /// </summary>
        private string TrigValueLaTeX(TrigFunctionKind functionKind)
        {
            double value;

            // 특수각이면서 정확값이 있으면 근사치 대신 기호 값 사용
            if (_vm.SelectedPiCoefficient is not null && _vm.CurrentTrig.IsExact)
            {
                try
                {
                    INumberSystem result = functionKind switch
                    {
                        TrigFunctionKind.Sin => _vm.CurrentTrig.SinExact,
                        TrigFunctionKind.Cos => _vm.CurrentTrig.CosExact,
                        _ => _vm.CurrentTrig.TanExact
                    };

                    // Any exception while reading or rendering the exact value is swallowed, and
                    // the code falls through to the double path below.
                    return result.ToLaTeX();
                }
                catch
                {
                    // 기호 변환 실패 시 double로 폴백
                }
            }

            value = functionKind switch
            {
                TrigFunctionKind.Sin => _vm.CurrentTrig.Sin,
                TrigFunctionKind.Cos => _vm.CurrentTrig.Cos,
                _ => _vm.CurrentTrig.Tan
            };

            // NaN renders as the word undefined, and the infinities as ∞ or -∞. Other values keep
            // up to four decimals.
            if (double.IsNaN(value))
            {
                return @"\mathrm{undefined}";
            }
            else if (double.IsPositiveInfinity(value))
            {
                return @"\infty";
            }
            else if (double.IsNegativeInfinity(value))
            {
                return @"-\infty";
            }

            return value.ToString("0.####", Inv);
        }

        /// <summary>
        /// The panel is cleared on every update and stays empty when there is no valid selection.
        /// </summary>
        private void UpdateTrigValuesPanel()
        {
            TrigValuesSideHost.Children.Clear();

            if (!_vm.HasSelection || !_vm.CurrentTrig.IsValid)
            {
                return;
            }

            AddTrigProcess(TrigFunctionKind.Sin);
            AddTrigProcess(TrigFunctionKind.Cos);
            AddTrigProcess(TrigFunctionKind.Tan);
        }

        /// <summary>
        /// Builds one row per function. The full form is "f(original) = f(decomposition) =
        /// f(normalized) = value"; the middle two steps are dropped when no normalization applies.
        /// </summary>
        private void AddTrigProcess(TrigFunctionKind functionKind)
        {
            var wrap = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 0, 12)
            };

            AddStep(wrap, functionKind, StepKind.Original);

            if (TryGetNormalization(out var normalized))
            {
                AddEquals(wrap);
                AddStep(wrap, functionKind, StepKind.NormalizedDecomposition, normalized);
                AddEquals(wrap);
                AddStep(wrap, functionKind, StepKind.NormalizedAngle, normalized);
            }

            AddEquals(wrap);
            AddFinalValue(wrap, functionKind);
            TrigValuesSideHost.Children.Add(wrap);
        }

        /// <summary>
        /// Handles three modes: typed degrees, radians with a rational π coefficient, and plain
        /// radians. It returns false when the angle needs no reduction, so the row shows only the
        /// original angle and the value.
        /// </summary>
        private bool TryGetNormalization(out NormalizedAngleInfo info)
        {
            info = new NormalizedAngleInfo();

            if (_vm.IsDegreeAngleInput)
            {
                var raw = GetOriginalDegree();

                if (raw is >= 0 and < 360)
                {
                    return false;
                }

                // Floor makes the remainder non-negative for negative angles. For example, -30
                // gives cycle -1 and remainder 330, and 750 gives cycle 2 and remainder 30.
                double cycle = Math.Floor(raw / 360.0);
                double rem = raw - cycle * 360.0;

                if (Math.Abs(rem) < 1e-10)
                    rem = 0;

                // Rounding can leave a remainder just under 360. That is snapped to 0 and counted
                // as one more full turn.
                if (Math.Abs(rem - 360.0) < 1e-10)
                {
                    rem = 0;
                    cycle += 1;
                }

                info = new NormalizedAngleInfo
                {
                    IsRadian = false,
                    RawDegree = raw,
                    DegreeCycle = cycle,
                    DegreeRemainder = rem,
                    NormalizedDegree = rem,
                    NormalizedRadian = rem * Math.PI / 180.0
                };

                return true;
            }

            if (_vm.SelectedPiCoefficient is Rational pi)
            {
                AngleRadianPiResult decomposition = Angle.DecomposeRadianPi(pi);

                // If the decomposition reports no whole cycle, the step chain is skipped.
                if (decomposition.CycleCount == 0)
                    return false;

                info = new NormalizedAngleInfo
                {
                    IsRadian = true,
                    PiCycle = decomposition.CycleCount,
                    PiRemainder = decomposition.Remainder,
                    NormalizedRadian =
                        decomposition.Remainder.ToDouble() * Math.PI
                };

                return true;
            }

            {
                // Plain radians are reduced the same way. For example, 7 gives cycle 1 and
                // remainder of about 0.717.
                double rad = _vm.SelectedRadian;

                if (rad >= 0 && rad < TwoPi)
                {
                    return false;
                }

                double cycle = Math.Floor(rad / TwoPi);
                double rem = rad - cycle * TwoPi;

                if (rem < 0)
                    rem += TwoPi;

                // In this mode the radian cycle count and remainder are stored in the Degree*
                // fields, which the non-π branch of CyclePartLaTeX reads.
                info = new NormalizedAngleInfo
                {
                    IsRadian = true,
                    NormalizedRadian = rem,
                    DegreeCycle = cycle,
                    DegreeRemainder = rem
                };

                return true;
            }
        }

        private void AddStep(WrapPanel wrap, TrigFunctionKind functionKind, StepKind kind, NormalizedAngleInfo? normalized = null)
        {
            // Each step starts with the function name and a thin space, followed by the angle part
            // for that step kind.
            var equation = new StringBuilder(FunctionLaTeX(functionKind)).Append(@"\,");

            switch (kind)
            {
                case StepKind.Original:
                    equation.Append(OriginalAngleLaTeX());
                    break;
                case StepKind.NormalizedDecomposition:
                    // normalized is asserted non-null. AddTrigProcess passes it for both
                    // normalized step kinds, and only inside the TryGetNormalization branch.
                    equation.Append(@"\left(").Append(CyclePartLaTeX(normalized!)).Append(@"\right)");
                    break;
                case StepKind.NormalizedAngle:
                    equation.Append(NormalizedAngleLaTeX(normalized!));
                    break;
            }

            wrap.Children.Add(CreateLaTeXElement(equation.ToString()));
        }

        /// <summary>
        /// The larger padding gives the equals sign more room than the step expressions.
        /// </summary>
        private void AddEquals(WrapPanel wrap) =>
            wrap.Children.Add(CreateLaTeXElement("=", 6));

        private void AddFinalValue(WrapPanel wrap, TrigFunctionKind functionKind) =>
            wrap.Children.Add(CreateLaTeXElement(TrigValueLaTeX(functionKind)));

        private string OriginalAngleLaTeX()
        {
            // In degree mode the typed number is preferred through GetOriginalDegree, so 750 shows
            // as 750° and not as its reduced form.
            if (_vm.IsDegreeAngleInput)
            {
                return DegreeNumberLaTeX(GetOriginalDegree());
            }

            if (_vm.SelectedPiCoefficient is Rational pi)
            {
                return PiMultipleLaTeX(pi);
            }

            return DecimalText(_vm.SelectedRadian);
        }

        private string CyclePartLaTeX(NormalizedAngleInfo info)
        {
            if (!info.IsRadian)
            {
                return DegreeCycleExpressionLaTeX(info.RawDegree, info.DegreeCycle, info.DegreeRemainder);
            }

            // The radian form is "2π×k" followed by a signed π remainder, or by "+decimal" when no
            // π coefficient is known. The "×k" part is left out when k is 1.
            var equation = new StringBuilder(@"2\pi");

            if (_vm.SelectedPiCoefficient is not null)
            {
                if (info.PiCycle != 1)
                {
                    equation.Append(@"\times ").Append(CycleText(info.PiCycle));
                }

                equation.Append(SignedPiRemainderLaTeX(info.PiRemainder));
            }
            else
            {
                if (Math.Abs(info.DegreeCycle - 1) > 1e-12)
                {
                    equation.Append(@"\times ").Append(CycleText(info.DegreeCycle));
                }

                // Only a positive remainder is appended; a zero remainder adds nothing.
                if (info.DegreeRemainder > 1e-12)
                {
                    equation.Append('+').Append(DecimalText(info.DegreeRemainder));
                }
            }

            return equation.ToString();
        }

        /// <summary>
        /// Writes the degree decomposition, e.g. 750 becomes "360°×2+30°". A single negative turn
        /// is written as 360° minus the magnitude, so -30 becomes "360°-30°" rather than
        /// "360°×(-1)+330°".
        /// </summary>
        private static string DegreeCycleExpressionLaTeX(double rawDegree, double cycle, double remainder)
        {
            var expression = new StringBuilder();

            // An exact == test is fine here, because cycle comes from Math.Floor and is a whole
            // number.
            if (rawDegree < 0 && cycle == -1)
            {
                expression.Append(DegreeNumberLaTeX(360.0));

                double magnitude = Math.Abs(rawDegree);

                if (magnitude > 1e-12)
                {
                    expression.Append('-').Append(DegreeNumberLaTeX(magnitude));
                }

                return expression.ToString();
            }

            expression.Append(DegreeNumberLaTeX(360.0));

            if (Math.Abs(cycle - 1) > 1e-12)
            {
                expression.Append(@"\times ").Append(CycleText(cycle));
            }

            if (remainder > 1e-12)
            {
                expression.Append('+').Append(DegreeNumberLaTeX(remainder));
            }

            return expression.ToString();
        }

        /// <summary>
        /// The sign is pulled in front of the π term, so -1/3 becomes "-" followed by the LaTeX for
        /// π/3. Zero yields an empty string.
        /// </summary>
        private static string SignedPiRemainderLaTeX(Rational remainder)
        {
            if (remainder.IsZero)
            {
                return string.Empty;
            }

            return remainder.IsPositive
                ? "+" + PiMultipleLaTeX(remainder)
                : "-" + PiMultipleLaTeX(remainder.Negate());
        }

        /// <summary>
        /// Renders the reduced angle as degrees, as a π multiple, or as a decimal radian, matching
        /// the mode used in TryGetNormalization.
        /// </summary>
        private string NormalizedAngleLaTeX(NormalizedAngleInfo info)
        {
            if (!info.IsRadian)
            {
                return DegreeNumberLaTeX(info.NormalizedDegree);
            }

            if (_vm.SelectedPiCoefficient is not null)
            {
                return PiMultipleLaTeX(info.PiRemainder);
            }

            return DecimalText(info.NormalizedRadian);
        }

        /// <summary>
        /// Returns the typed degree while it is still stored, and otherwise converts the selected
        /// radian, e.g. π/2 gives 90.
        /// </summary>
        private double GetOriginalDegree()
        {
            if (_lastRawDegreeInput is { } raw)
                return raw;

            return _vm.SelectedRadian * 180.0 / PiConst;
        }

        /// <summary>
        /// Builds the "f θ = value" text for the triangle legs. In degree mode the angle comes from
        /// the selected radian, not from the stored typed number.
        /// </summary>
        private string AngleLabelLaTeX(TrigFunctionKind functionKind)
        {
            string angle;

            if (_vm.IsDegreeAngleInput)
                angle = DegreeNumberLaTeX(_vm.SelectedRadian * 180.0 / PiConst);
            else if (_vm.SelectedPiCoefficient is Rational pi)
                angle = PiMultipleLaTeX(pi);
            else
                angle = DecimalText(_vm.SelectedRadian);

            return FunctionLaTeX(functionKind) + @"\," + angle + " = " + TrigValueLaTeX(functionKind);
        }

        private enum StepKind
        {
            Original,
            NormalizedDecomposition,
            NormalizedAngle
        }

        /// <summary>
        /// Result of TryGetNormalization. Degree mode fills RawDegree, DegreeCycle, DegreeRemainder
        /// and NormalizedDegree. π mode fills PiCycle and PiRemainder. Plain radians reuse
        /// DegreeCycle and DegreeRemainder. NormalizedRadian is set in every mode.
        /// </summary>
        private sealed class NormalizedAngleInfo
        {
            public bool IsRadian { get; init; }
            public long PiCycle { get; init; }
            /// <summary>
            /// Defaults to Rational.Zero so the property is never null when π mode does not set it.
            /// </summary>
            public Rational PiRemainder { get; init; } = Rational.Zero;
            public double RawDegree { get; init; }
            public double DegreeCycle { get; init; }
            public double DegreeRemainder { get; init; }
            public double NormalizedRadian { get; init; }
            public double NormalizedDegree { get; init; }
        }

        #endregion
    }
}
