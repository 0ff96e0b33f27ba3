/*
 * Lays out a subset of LaTeX as nested boxes and draws them on a WPF Canvas as geometry. Reader
 * walks the string once and turns each piece into a Box that holds its width, its ascent and
 * descent around the baseline, and a draw closure. The composite builders Row, Fraction,
 * SquareRoot and Superscript compute their metrics from their children and, when drawn, place each
 * child relative to the baseline point they receive. Render reads the whole string as one row,
 * sizes the canvas from that row's metrics, and only then calls the outer Draw, which cascades
 * into every child.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NumberSystem
{
    /// <summary>
    /// 프로그램이 쓰는 LaTeX(\frac, \sqrt, \pi, \mathrm, ^{}, 간격, 괄호, 숫자)를 Canvas로 그린다.
    /// </summary>
    public static class LaTexRenderer
    {
        private static readonly Typeface Face = new("Times New Roman");

        /// <summary>
        /// Keys are command names without the backslash. A command that neither ReadCommand's
        /// switch nor this table handles throws FormatException.
        /// </summary>
        private static readonly Dictionary<string, string> Symbols = new()
        {
            ["pi"] = "π",
            ["times"] = "×",
            ["infty"] = "∞",
            ["circ"] = "∘"
        };

        /// <summary>
        /// 수식을 그린 Canvas. 크기는 수식에 padding을 더한 만큼, 색은 brush(null이면 검정).
        /// 소수점 아래가 decimalPlaces자리보다 긴 수는 그 자리로 반올림한다.
        /// </summary>
        public static Canvas Render(string latex, double fontSize, double padding = 2, Brush? brush = null, int decimalPlaces = 4)
        {
            // A top-level ReadRow also stops at a stray '}', so any text after an unmatched
            // closing brace is not drawn.
            Box box = new Reader(latex, decimalPlaces).ReadRow(fontSize);
            var canvas = new Canvas
            {
                Width = box.Width + 2 * padding,
                Height = box.Ascent + box.Descent + 2 * padding
            };
            // The baseline sits at padding + Ascent, which places the top of the tallest piece at
            // the padding edge.
            box.Draw(canvas, new Point(padding, padding + box.Ascent), brush ?? Brushes.Black);
            return canvas;
        }

        /// <summary>
        /// A laid-out piece: its width, its height above and below the baseline, and how to draw
        /// it with its baseline starting at a point.
        /// </summary>
        private sealed record Box(double Width, double Ascent, double Descent, Action<Canvas, Point, Brush> Draw);

        private static Box Text(string text, double size)
        {
            // The brush here only serves the measurement; the draw closure fills the built
            // geometry with the caller's brush instead.
            var formatted = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Face, size, Brushes.Black, 1.0);
            // Ascent is the distance from the text's top to its baseline, and descent is the
            // remaining height. BuildGeometry takes a top-left origin, so the draw closure moves
            // up by Baseline from the given baseline point. Counting trailing whitespace keeps the
            // spaces around " = ".
            return new Box(formatted.WidthIncludingTrailingWhitespace, formatted.Baseline, formatted.Height - formatted.Baseline,
                (canvas, at, brush) => canvas.Children.Add(new Path
                {
                    Data = formatted.BuildGeometry(new Point(at.X, at.Y - formatted.Baseline)),
                    Fill = brush
                }));
        }

        /// <summary>
        /// A space only takes up width: it has no height and draws nothing.
        /// </summary>
        private static Box Space(double width) => new(width, 0, 0, (_, _, _) => { });

        /// <summary>
        /// Width is the sum of the children's widths, while ascent and descent are their maxima.
        /// DefaultIfEmpty gives 0 for an empty row instead of letting Max throw. Drawing puts the
        /// children left to right on one shared baseline.
        /// </summary>
        private static Box Row(List<Box> boxes) => new(
            boxes.Sum(b => b.Width),
            boxes.Select(b => b.Ascent).DefaultIfEmpty(0).Max(),
            boxes.Select(b => b.Descent).DefaultIfEmpty(0).Max(),
            (canvas, at, brush) =>
            {
                double x = at.X;
                foreach (Box b in boxes)
                {
                    b.Draw(canvas, new Point(x, at.Y), brush);
                    x += b.Width;
                }
            });

        /// <summary>
        /// Numerator over a rule over the denominator, the rule on the math axis a quarter em
        /// above the baseline, where a minus sign sits.
        /// </summary>
        private static Box Fraction(Box numerator, Box denominator, double size)
        {
            // At size 20 this gives axis 5, rule max(1, 1.11) = 1.11, gap 2 and pad 2, so above =
            // 0.56 + 2 = 2.56.
            double axis = size * 0.25, rule = Math.Max(1, size / 18), gap = size * 0.1, pad = size * 0.1;
            double width = Math.Max(numerator.Width, denominator.Width) + 2 * pad;
            double above = rule / 2 + gap;
            // The ascent stacks axis, gap and the whole numerator height; the descent is the gap
            // plus the denominator height minus the axis, because the rule already sits above the
            // baseline.
            return new Box(width,
                axis + above + numerator.Ascent + numerator.Descent,
                above + denominator.Ascent + denominator.Descent - axis,
                (canvas, at, brush) =>
                {
                    double ruleY = at.Y - axis;
                    // Both parts are centred in the width. The numerator's baseline is set so its
                    // descent ends at above over the rule, and the denominator's so its ascent
                    // starts at above below it. The rule is inset by pad/2 at each end.
                    numerator.Draw(canvas, new Point(at.X + (width - numerator.Width) / 2, ruleY - above - numerator.Descent), brush);
                    denominator.Draw(canvas, new Point(at.X + (width - denominator.Width) / 2, ruleY + above + denominator.Ascent), brush);
                    canvas.Children.Add(new Line { X1 = at.X + pad / 2, Y1 = ruleY, X2 = at.X + width - pad / 2, Y2 = ruleY, Stroke = brush, StrokeThickness = rule });
                });
        }

        /// <summary>
        /// A radical sign, then a bar over the content.
        /// </summary>
        private static Box SquareRoot(Box content, double size)
        {
            // At size 20: rule 1.11, gap 1.6 and sign width 11, so the box rises content.Ascent +
            // 2.71 above the baseline.
            double rule = Math.Max(1, size / 18), gap = size * 0.08, sign = size * 0.55;
            double top = content.Ascent + gap + rule;
            // The width adds the sign, the content and a 0.05-size tail where the bar overhangs
            // the content.
            return new Box(sign + content.Width + size * 0.05, top, content.Descent, (canvas, at, brush) =>
            {
                // The bar is centred on the rule's thickness at the box top. The polyline runs
                // from a tick 45% of the way up, down to the bottom, up to the bar, then along it.
                double bar = at.Y - top + rule / 2, bottom = at.Y + content.Descent;
                canvas.Children.Add(new Polyline
                {
                    Points = new PointCollection
                    {
                        new Point(at.X + sign * 0.05, bottom - (bottom - bar) * 0.45),
                        new Point(at.X + sign * 0.35, bottom),
                        new Point(at.X + sign * 0.85, bar),
                        new Point(at.X + sign + content.Width + size * 0.05, bar)
                    },
                    Stroke = brush,
                    StrokeThickness = rule,
                    StrokeLineJoin = PenLineJoin.Round
                });
                content.Draw(canvas, new Point(at.X + sign, at.Y), brush);
            });
        }

        private static Box Superscript(Box content, double size)
        {
            // The raise uses the outer size, not the reduced size of the exponent. At size 20 the
            // raise is 8, so content with ascent 10 and descent 3 becomes ascent 18 and descent 0,
            // since descent never goes below zero.
            double raise = size * 0.4;
            return new Box(content.Width, content.Ascent + raise, Math.Max(0, content.Descent - raise),
                (canvas, at, brush) => content.Draw(canvas, new Point(at.X, at.Y - raise), brush));
        }

        private sealed class Reader
        {
            private readonly string _latex;
            private readonly int _decimalPlaces;
            private int _pos;

            public Reader(string latex, int decimalPlaces)
            {
                _latex = latex;
                _decimalPlaces = decimalPlaces;
            }

            /// <summary>
            /// Reads up to the closing brace of a group, or to the end.
            /// </summary>
            public Box ReadRow(double size)
            {
                var boxes = new List<Box>();
                while (_pos < _latex.Length)
                {
                    // A '}' is consumed and ends the current group; nested groups each stop at
                    // their own brace.
                    if (_latex[_pos] == '}')
                    {
                        _pos++;
                        break;
                    }
                    // Atoms that draw nothing return null and are left out of the row.
                    if (ReadAtom(size) is { } box)
                        boxes.Add(box);
                }
                return Row(boxes);
            }

            /// <summary>
            /// One piece; null for what draws nothing (spaces, \left, \right).
            /// </summary>
            private Box? ReadAtom(double size)
            {
                int start = _pos;
                // The first character is consumed here, while start still points at it so slices
                // include it.
                char c = _latex[_pos++];
                switch (c)
                {
                    case '{':
                        return ReadRow(size);
                    case '^':
                        // The exponent is laid out at 0.7 of the size, so at size 20 it is drawn
                        // at 14 and raised by 8.
                        return Superscript(ReadArgument(size * 0.7), size);
                    case '\\':
                        return ReadCommand(size);
                    case '-':
                        // A hyphen is drawn as the minus sign U+2212, and '=' gets a space on each
                        // side.
                        return Text("−", size);
                    case '=':
                        return Text(" = ", size);
                }
                if (char.IsWhiteSpace(c))
                    return null;
                if (char.IsDigit(c) || c == '.')
                {
                    while (_pos < _latex.Length && (char.IsDigit(_latex[_pos]) || _latex[_pos] == '.'))
                        _pos++;
                    // Digits and points form one run that is rounded before drawing.
                    return Text(RoundNumber(_latex[start.._pos]), size);
                }
                if (char.IsLetter(c))
                {
                    while (_pos < _latex.Length && char.IsLetter(_latex[_pos]))
                        _pos++;
                }
                // Letters join into one text box; any other character, such as a parenthesis or
                // '+', becomes a text of its own.
                return Text(_latex[start.._pos], size);
            }

            private Box ReadArgument(double size)
            {
                while (_pos < _latex.Length && char.IsWhiteSpace(_latex[_pos]))
                    _pos++;
                // An argument is exactly one atom after any whitespace, so braces are needed for
                // anything longer than a single digit run, letter run or character. At the end of
                // the text, or when the atom draws nothing, it is an empty row.
                return _pos < _latex.Length ? ReadAtom(size) ?? Row(new List<Box>()) : Row(new List<Box>());
            }

            private Box? ReadCommand(double size)
            {
                // A command is a run of letters, or a single other character such as \, or \;.
                int start = _pos;
                while (_pos < _latex.Length && char.IsLetter(_latex[_pos]))
                    _pos++;
                // Letters make a command name; otherwise one following character does, as in \,
                // and \;. A backslash at the very end yields an empty name, which then throws.
                if (_pos == start && _pos < _latex.Length)
                    _pos++;
                string name = _latex[start.._pos];

                switch (name)
                {
                    case "frac":
                        // The numerator is read before the denominator, both at 0.85 of the size,
                        // while the rule and gaps use the full size.
                        return Fraction(ReadArgument(size * 0.85), ReadArgument(size * 0.85), size);
                    case "sqrt":
                        return SquareRoot(ReadArgument(size), size);
                    case "mathrm":
                        // The argument is drawn in the same face and size as any other text.
                        return ReadArgument(size);
                    case "left":
                    case "right":
                        // The parenthesis that follows is drawn at the plain size.
                        return null;
                    case ",":
                        // Spaces are fractions of the size: at size 18, \, is 3 wide and \; is 5
                        // wide.
                        return Space(size * 3 / 18);
                    case ";":
                        return Space(size * 5 / 18);
                }
                return Symbols.TryGetValue(name, out string? symbol)
                    ? Text(symbol, size)
                    : throw new FormatException($@"지원하지 않는 LaTeX 명령입니다: \{name}");
            }

            /// <summary>
            /// For example, with 2 places 0.70710678 becomes 0.71; 0.7071 with 4 places stays.
            /// </summary>
            private string RoundNumber(string number)
            {
                int point = number.IndexOf('.');
                // The text is returned unchanged when it has no point, has no more decimals than
                // allowed, or does not parse, as with "1.2.3".
                if (point < 0 || number.Length - point - 1 <= _decimalPlaces
                    || !decimal.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal value))
                    return number;
                // The "0.####" style format drops trailing zeros and the point: with 4 places,
                // 0.12345 becomes 0.1235 and 2.00004 becomes "2".
                return Math.Round(value, _decimalPlaces, MidpointRounding.AwayFromZero)
                    .ToString("0." + new string('#', _decimalPlaces), CultureInfo.InvariantCulture);
            }
        }
    }
}
