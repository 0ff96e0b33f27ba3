/*
 * Turns an expression in x into sampled points for a graph. The constructor compiles the text once
 * with the nested Evaluator, a recursive-descent parser that returns a chain of closures instead
 * of a syntax tree. It then calls that function at evenly spaced x from xmin to xmax, keeping each
 * result that is a number. PlottedFunction pairs the resulting data with the brush and thickness
 * used to draw it.
 */
using System.Globalization;
using System.Windows;

namespace DrawGraph
{
    /// <summary>
    /// 표본 추출 방식
    /// </summary>
    public enum FunctionSamplingMode
    {
        /// <summary>
        /// 고르게 놓은 x에서의 함숫값
        /// </summary>
        FunctionValue
    }

    /// <summary>
    /// 그래프에 그릴 함수와 선 모양
    /// </summary>
    public sealed class PlottedFunction
    {
        public PlottedFunction(FunctionData data, System.Windows.Media.Brush stroke, double thickness)
        {
            Data = data;
            Stroke = stroke;
            Thickness = thickness;
        }

        public FunctionData Data { get; }

        public System.Windows.Media.Brush Stroke { get; }

        public double Thickness { get; }
    }

    /// <summary>
    /// [xmin, xmax]에서 y = f(x)의 점들
    /// </summary>
    public sealed class FunctionData
    {
        /// <summary>
        /// Intervals between samples. At 200 px a unit the circle's halves end in chords whose
        /// sag is under a pixel, so they meet round at x = ±1.
        /// </summary>
        private const int SampleIntervals = 800;

        public FunctionData(string expression, double xmin, double xmax, FunctionSamplingMode samplingMode)
        {
            // Parsing happens before any sampling, so a malformed expression throws
            // FormatException and no points are built.
            Func<double, double> f = new Evaluator(expression).Parse();
            var points = new List<Point>();
            // i runs from 0 to SampleIntervals inclusive, giving 801 samples; with xmin = -1 and
            // xmax = 1 the step is 2/800 = 0.0025, and i = 400 gives x = -1 + 800/800 = 0 exactly.
            for (int i = 0; i <= SampleIntervals; i++)
            {
                // Multiplying before dividing makes the last x exactly xmax.
                double x = xmin + (xmax - xmin) * i / SampleIntervals;
                double y = f(x);
                // Only NaN is dropped, so sqrt(x) leaves a gap where x < 0, while 1/x at x = 0
                // gives an infinity that is kept as a point.
                if (!double.IsNaN(y))
                    points.Add(new Point(x, y));
            }
            Points = points;
        }

        /// <summary>
        /// 수학 좌표의 점들(값이 수가 아닌 점은 빠진다)
        /// </summary>
        public IReadOnlyList<Point> Points { get; }

        /// <summary>
        /// Reads expression := term (('+'|'-') term)*, term := unary (('*'|'/') unary)*,
        /// unary := '-' unary | power, power := primary ('^' unary)?, primary := number | x |
        /// sqrt(expression) | (expression). So -x^2 is -(x²).
        /// </summary>
        private sealed class Evaluator
        {
            private readonly string _text;
            private int _pos;

            public Evaluator(string text)
            {
                // Only the space character is removed, so a tab matches no token and parsing
                // fails. Positions in errors count in this stripped text.
                _text = text.Replace(" ", "");
            }

            public Func<double, double> Parse()
            {
                Func<double, double> f = Expression();
                // The whole text must be consumed. "2x" reads the number 2, stops at x because
                // juxtaposition is not multiplication here, and throws with position 2.
                return _pos == _text.Length ? f : throw Unexpected();
            }

            private FormatException Unexpected() => new($"식을 읽을 수 없습니다: '{_text}' ({_pos + 1})");

            private bool Accept(string token)
            {
                // The position advances only on a match, so a failed Accept leaves _pos unchanged
                // for the next alternative.
                if (string.CompareOrdinal(_text, _pos, token, 0, token.Length) != 0)
                    return false;
                _pos += token.Length;
                return true;
            }

            private Func<double, double> Expression()
            {
                Func<double, double> f = Term();
                while (true)
                {
                    // Copying f into a fresh local before reassigning f is required: a lambda
                    // capturing f itself would call its own new value and recurse without end.
                    Func<double, double> left = f;
                    if (Accept("+"))
                    {
                        Func<double, double> right = Term();
                        f = x => left(x) + right(x);
                    }
                    else if (Accept("-"))
                    {
                        Func<double, double> right = Term();
                        // The loop builds left to right, so "1-2-3" is (1-2)-3 = -4.
                        f = x => left(x) - right(x);
                    }
                    else
                    {
                        return f;
                    }
                }
            }

            private Func<double, double> Term()
            {
                Func<double, double> f = Unary();
                while (true)
                {
                    Func<double, double> left = f;
                    if (Accept("*"))
                    {
                        Func<double, double> right = Unary();
                        f = x => left(x) * right(x);
                    }
                    else if (Accept("/"))
                    {
                        Func<double, double> right = Unary();
                        // Division follows double rules and never throws: 1/0 gives infinity and
                        // 0/0 gives NaN, which the constructor then drops.
                        f = x => left(x) / right(x);
                    }
                    else
                    {
                        return f;
                    }
                }
            }

            private Func<double, double> Unary()
            {
                if (!Accept("-"))
                    return Power();
                Func<double, double> operand = Unary();
                // Minus signs nest, so "--x" evaluates to x.
                return x => -operand(x);
            }

            private Func<double, double> Power()
            {
                Func<double, double> b = Primary();
                if (!Accept("^"))
                    return b;
                // The exponent is read as a Unary, which itself reaches Power, so "2^3^2" is
                // 2^(3^2) = 512 and "2^-1" is 0.5.
                Func<double, double> exponent = Unary();
                return x => Math.Pow(b(x), exponent(x));
            }

            private Func<double, double> Primary()
            {
                if (Accept("x"))
                    return x => x;
                // "sqrt" is only valid directly before a parenthesis; a bare "sqrt" throws.
                bool sqrt = Accept("sqrt");
                if (Accept("("))
                {
                    Func<double, double> inner = Expression();
                    if (!Accept(")"))
                        throw Unexpected();
                    return sqrt ? x => Math.Sqrt(inner(x)) : inner;
                }
                if (sqrt)
                    throw Unexpected();

                int start = _pos;
                while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
                    _pos++;
                // The run takes digits and points only, so a sign is left to Unary. An empty run,
                // such as an unknown letter, or a run like "1.2.3" fails TryParse and throws at
                // the current position.
                if (!double.TryParse(_text[start.._pos], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double value))
                    throw Unexpected();
                // The constant is captured once; the returned function ignores its argument.
                return _ => value;
            }
        }
    }
}
