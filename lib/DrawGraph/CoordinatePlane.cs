using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DrawGraph
{
    /// <summary>
    /// 좌표평면 옵션
    /// </summary>
    public sealed class CoordinatePlaneOptions
    {
        /// <summary>
        /// 왼쪽 클릭 지점에 마커를 찍을지 여부
        /// </summary>
        public bool AddMarkerOnClick { get; set; } = true;
    }

    /// <summary>
    /// 축, 격자선, 함수 그래프를 그리는 좌표평면
    /// </summary>
    public class CoordinatePlane : Canvas
    {
        private readonly List<Point> _markers = new();
        private bool _showGuideLine = true;

        public CoordinatePlane(double width, double height, Point origin)
        {
            Width = width;
            Height = height;
            Origin = origin;
            // A background makes the whole plane hit-testable, so clicks between lines reach it.
            Background = Brushes.White;
            ClipToBounds = true;
        }

        /// <summary>
        /// (0, 0)의 화면 좌표
        /// </summary>
        public Point Origin { get; set; }

        /// <summary>
        /// x축 1 단위의 픽셀 수
        /// </summary>
        public double XCanvasInterval { get; set; } = 50;

        /// <summary>
        /// y축 1 단위의 픽셀 수
        /// </summary>
        public double YCanvasInterval { get; set; } = 50;

        /// <summary>
        /// 그릴 함수들
        /// </summary>
        public List<PlottedFunction> Functions { get; } = new();

        public CoordinatePlaneOptions Options { get; } = new();

        /// <summary>
        /// 격자선을 숨긴다.
        /// </summary>
        public void HideGuideLine() => _showGuideLine = false;

        /// <summary>
        /// 수학 좌표 → 화면 좌표(화면의 y는 아래로 커진다)
        /// </summary>
        public Point ToScreenPoint(Point math) =>
            new(Origin.X + math.X * XCanvasInterval, Origin.Y - math.Y * YCanvasInterval);

        /// <summary>
        /// 화면 좌표 → 수학 좌표
        /// </summary>
        public Point ToMathPoint(Point screen) =>
            new((screen.X - Origin.X) / XCanvasInterval, (Origin.Y - screen.Y) / YCanvasInterval);

        /// <summary>
        /// 현재 크기, 원점, 간격으로 다시 그린다.
        /// </summary>
        public void UpdateCoordinate()
        {
            Children.Clear();

            if (_showGuideLine)
            {
                // One line at each whole unit that falls inside the plane.
                for (double x = Math.Ceiling(-Origin.X / XCanvasInterval); x <= (Width - Origin.X) / XCanvasInterval; x++)
                    AddLine(ToScreenPoint(new Point(x, 0)).X, 0, ToScreenPoint(new Point(x, 0)).X, Height, Brushes.LightGray);
                for (double y = Math.Ceiling((Origin.Y - Height) / YCanvasInterval); y <= Origin.Y / YCanvasInterval; y++)
                    AddLine(0, ToScreenPoint(new Point(0, y)).Y, Width, ToScreenPoint(new Point(0, y)).Y, Brushes.LightGray);
            }

            AddLine(0, Origin.Y, Width, Origin.Y, Brushes.Black);
            AddLine(Origin.X, 0, Origin.X, Height, Brushes.Black);

            foreach (PlottedFunction function in Functions)
            {
                Children.Add(new Polyline
                {
                    Points = new PointCollection(function.Data.Points.Select(ToScreenPoint)),
                    Stroke = function.Stroke,
                    StrokeThickness = function.Thickness
                });
            }

            foreach (Point marker in _markers)
                AddMarker(marker);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!Options.AddMarkerOnClick)
                return;
            Point marker = ToMathPoint(e.GetPosition(this));
            _markers.Add(marker);
            AddMarker(marker);
        }

        private void AddLine(double x1, double y1, double x2, double y2, Brush stroke) =>
            Children.Add(new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = stroke, StrokeThickness = 1 });

        private void AddMarker(Point math)
        {
            const double radius = 3;
            Point screen = ToScreenPoint(math);
            var dot = new Ellipse { Width = 2 * radius, Height = 2 * radius, Fill = Brushes.Blue };
            SetLeft(dot, screen.X - radius);
            SetTop(dot, screen.Y - radius);
            Children.Add(dot);
        }
    }
}
