/*
 * Static WPF helpers for drawing and angle input: building dots and lines for a Canvas, folding
 * radians into degrees in [0, 360), writing a number as LaTeX or rounded text, and filtering typed
 * characters in a MathBox.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Numerics;

using Trigonometry;
using NumberSystem;
using MathCalc;

namespace UnitCircleAnalyzer
{
    public static class Util
    {
        public  static Ellipse MakeDot(Point screen, Brush dotColor, double radius = 4)
        {
            var dot = new Ellipse
            {
                Width = radius * 2,
                Height = radius * 2,
                Fill = dotColor
            };
            // Shifting by the radius centers the dot on the point instead of placing its top-left
            // corner there; radius 4 at (100, 50) puts the corner at (96, 46).
            Canvas.SetLeft(dot, screen.X - radius);
            Canvas.SetTop(dot, screen.Y - radius);
            return dot;
        }
        public static double RadianToNormalizedDegree(double radian)
        {
            // C# % keeps the dividend's sign, so negative angles stay negative and the next line
            // shifts them up; -π/2 gives -90, then 270.
            double d = radian * 180.0 / Math.PI % 360.0;
            if (d < 0) d += 360.0;
            return d;
        }
        private static void AppendMathValue(
        StringBuilder latex,
        INumberSystem value)
        {
            // 정확히 표현 가능한 값은 식을 그대로 넣는다.
            // 근사값만 있으면 숫자로 넣는다.
            if (value.IsExact)
            {
                latex.Append(value.ToLaTeX());
            }
            else
            {
                // Keeps at most four decimals and drops trailing zeros, so 0.70710678 becomes
                // 0.7071.
                latex.Append(value.ToDouble().ToString("0.####"));
            }
        }
        public static  Line drawLine(double x1, double y1, double x2, double y2, double strokeThickness, Brush color)
        {
            var line = new Line
            {
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2,
                StrokeThickness = strokeThickness,
                Stroke = color
            };

            // The line is returned unattached; the caller adds it to a panel.
            return line;
        }

        /// <summary>
        /// 삼각함수 각도 입력 전용: 숫자 0~9와 '.', '-' 만 허용.
        /// </summary>
        public static void RestrictToNumericInput(MathBox box)
        {
            box.PreviewTextInput += (_, e) =>
            {
                bool allowed = true;
                string text = e.Text;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    // One disallowed character rejects the whole typed chunk.
                    if (!(char.IsDigit(c) || c == '.' || c == '-'))
                    {
                        allowed = false;
                        break;
                    }
                }
                // Handling the event stops the text from reaching the box.
                if (!allowed) e.Handled = true;
            };
        }

    }
}
