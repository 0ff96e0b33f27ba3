/*
 * Reads the expression text that MathBox builds and keeps the result exact where it can. Parser is
 * a recursive-descent reader that computes values directly as PiPolynomial, a map from power of π
 * to rational coefficient, and combines them with Add, Negate, Multiply and Divide. Once an
 * operation cannot stay exact, the value becomes a plain double and stays one through every later
 * step. Parse requires the whole input to be consumed, then ToNumber turns the result into a
 * Rational, a product or sum of π terms, or an Approximation.
 */
using System.Globalization;
using System.Numerics;

namespace NumberSystem
{
    /// <summary>
    /// MathBox가 만든 수식 문자열(숫자, π, -, /, 괄호, 곱셈 생략)을 정확한 값으로 읽는다.
    /// </summary>
    public static class NumberExpressionParser
    {
        /// <summary>
        /// 수식을 읽는다. 읽을 수 없는 수식이면 FormatException.
        /// </summary>
        public static INumberSystem Parse(string text)
        {
            var parser = new Parser(text);
            PiPolynomial value = parser.ReadExpression();
            // Leftover text, such as an unmatched ')', is rejected here.
            if (!parser.AtEnd)
                throw parser.Unexpected();
            return value.ToNumber();
        }

        /// <summary>
        /// Recursive descent over expression := term ('-' term)*, term := unary (('/' unary) |
        /// unary)*, unary := '-' unary | primary, primary := number | π | '(' expression ')'.
        /// Division and juxtaposition bind alike, left to right, so (1)/(2)π is (1/2)·π.
        /// </summary>
        private sealed class Parser
        {
            private readonly string _text;
            private int _pos;

            public Parser(string text)
            {
                _text = text;
                // Spaces are skipped here and after every token by Accept and ReadNumber, so
                // between tokens Current never rests on a space.
                SkipSpaces();
            }

            public bool AtEnd => _pos >= _text.Length;

            /// <summary>
            /// '\0' at the end makes every lookahead test fail without a bounds check.
            /// </summary>
            private char Current => AtEnd ? '\0' : _text[_pos];

            public FormatException Unexpected() => AtEnd
                ? new FormatException("수식이 끝나지 않았습니다.")
                : new FormatException($"'{Current}' 위치({_pos + 1})를 읽을 수 없습니다.");

            public PiPolynomial ReadExpression()
            {
                PiPolynomial value = ReadTerm();
                while (Accept('-'))
                    value = PiPolynomial.Add(value, PiPolynomial.Negate(ReadTerm()));
                return value;
            }

            private PiPolynomial ReadTerm()
            {
                PiPolynomial value = ReadUnary();
                while (true)
                {
                    if (Accept('/'))
                        value = PiPolynomial.Divide(value, ReadUnary());
                    else if (char.IsDigit(Current) || Current == '.' || Current == 'π' || Current == '(')
                        value = PiPolynomial.Multiply(value, ReadUnary());
                    else
                        return value;
                }
            }

            private PiPolynomial ReadUnary()
            {
                if (Accept('-'))
                    return PiPolynomial.Negate(ReadUnary());
                if (Accept('π'))
                    return PiPolynomial.Exact(1, Rational.One);
                if (Accept('('))
                {
                    PiPolynomial inner = ReadExpression();
                    if (!Accept(')'))
                        throw Unexpected();
                    return inner;
                }
                return ReadNumber();
            }

            private PiPolynomial ReadNumber()
            {
                int start = _pos;
                // The loop stops at the end because Current returns '\0' there.
                while (char.IsDigit(Current) || Current == '.')
                    _pos++;
                string number = _text[start.._pos];

                // The digits are read exactly, so 1.5 becomes 15/10 = 3/2. A second point or a
                // lone point is not a number.
                int point = number.IndexOf('.');
                string digits = number.Replace(".", "");
                if (digits.Length == 0 || (point >= 0 && number.IndexOf('.', point + 1) >= 0))
                {
                    // Resetting _pos makes the error point at the start of the bad number rather
                    // than past it.
                    _pos = start;
                    throw Unexpected();
                }
                // decimals counts the digits after the point, so 2.25 becomes 225 / 10^2.
                int decimals = point < 0 ? 0 : number.Length - point - 1;
                SkipSpaces();
                return PiPolynomial.Exact(0, new Rational(BigInteger.Parse(digits, CultureInfo.InvariantCulture), BigInteger.Pow(10, decimals)));
            }

            private bool Accept(char c)
            {
                if (Current != c)
                    return false;
                _pos++;
                SkipSpaces();
                return true;
            }

            private void SkipSpaces()
            {
                while (!AtEnd && char.IsWhiteSpace(Current))
                    _pos++;
            }
        }

        /// <summary>
        /// A sum of rational multiples of powers of π, kept exact through -, × and ÷ by a single
        /// term. Dividing by anything else leaves only a double, and a negative power of π
        /// cannot be written exactly either.
        /// </summary>
        private sealed class PiPolynomial
        {
            /// <summary>
            /// A null map marks an approximate value that lives only in _approx; exact values keep
            /// _approx at 0.
            /// </summary>
            private readonly SortedDictionary<int, Rational>? _terms;
            private readonly double _approx;

            private PiPolynomial(SortedDictionary<int, Rational>? terms, double approx)
            {
                _terms = terms;
                _approx = approx;
            }

            public static PiPolynomial Exact(int power, Rational coefficient) =>
                FromTerms(new[] { (power, coefficient) });

            private static PiPolynomial FromTerms(IEnumerable<(int Power, Rational Coefficient)> terms)
            {
                // Like powers are collected and zero coefficients dropped, so zero has no terms.
                var collected = new SortedDictionary<int, Rational>();
                foreach (var (power, coefficient) in terms)
                    collected[power] = collected.TryGetValue(power, out Rational? sum) ? sum + coefficient : coefficient;
                // Keys are copied with ToList because removing entries while enumerating the
                // dictionary would throw.
                foreach (int power in collected.Where(t => t.Value.IsZero).Select(t => t.Key).ToList())
                    collected.Remove(power);
                return new PiPolynomial(collected, 0);
            }

            private double ToDouble() => _terms is null
                ? _approx
                : _terms.Sum(t => t.Value.ToDouble() * Math.Pow(Math.PI, t.Key));

            /// <summary>
            /// If either side is approximate the sum is a double; otherwise both maps are merged
            /// and like powers combine.
            /// </summary>
            public static PiPolynomial Add(PiPolynomial a, PiPolynomial b) =>
                a._terms is null || b._terms is null
                    ? new PiPolynomial(null, a.ToDouble() + b.ToDouble())
                    : FromTerms(a._terms.Concat(b._terms).Select(t => (t.Key, t.Value)));

            /// <summary>
            /// Negation is multiplication by -1, so it follows the same exact-or-approximate rules
            /// as Multiply.
            /// </summary>
            public static PiPolynomial Negate(PiPolynomial a) => Multiply(a, Exact(0, Rational.One.Negate()));

            /// <summary>
            /// Every pair of terms multiplies its coefficients and adds its powers. (1+π)(1-π)
            /// gives (0,1), (1,-1), (1,1) and (2,-1); the powers of 1 cancel, leaving {0: 1, 2:
            /// -1}.
            /// </summary>
            public static PiPolynomial Multiply(PiPolynomial a, PiPolynomial b) =>
                a._terms is null || b._terms is null
                    ? new PiPolynomial(null, a.ToDouble() * b.ToDouble())
                    : FromTerms(a._terms.SelectMany(x => b._terms.Select(y => (x.Key + y.Key, x.Value * y.Value))));

            public static PiPolynomial Divide(PiPolynomial a, PiPolynomial b)
            {
                // Only an exact zero throws; an approximate divisor that is zero divides as a
                // double, giving infinity or NaN.
                if (b._terms is { Count: 0 })
                    throw new DivideByZeroException("0으로 나눌 수 없습니다.");
                if (b._terms is { Count: 1 })
                {
                    var (power, coefficient) = b._terms.First();
                    // Dividing by c·π^p multiplies by (1/c)·π^(-p), so 1/π gives {-1: 1}, which
                    // ToNumber then makes an Approximation.
                    return Multiply(a, Exact(-power, Rational.One / coefficient));
                }
                // A divisor with two or more terms, or an approximate one, forces a double result.
                return new PiPolynomial(null, a.ToDouble() / b.ToDouble());
            }

            /// <summary>
            /// Highest power first, so π-1 keeps its written order. For example, {1: 5/6} gives
            /// 5/6 × π and {0: 3/2} gives the rational 3/2.
            /// </summary>
            public INumberSystem ToNumber()
            {
                if (_terms is null || _terms.Keys.Any(power => power < 0))
                    return new Approximation(ToDouble());
                if (_terms.Count == 0)
                    return Rational.Zero;

                // The dictionary is sorted by ascending power, so Reverse yields the highest power
                // first. Each term becomes its coefficient times power copies of Pi, and power 0
                // gets no Pi factor at all.
                INumberSystem[] parts = _terms.Reverse()
                    .Select(t => new NumberProduct(t.Value, Enumerable.Repeat<INumberSystem>(new Pi(), t.Key).ToArray()).Simplify())
                    .ToArray();
                return parts.Length == 1 ? parts[0] : new NumberSum(parts);
            }
        }

        /// <summary>
        /// 정확히 나타낼 수 없는 값의 근사값
        /// </summary>
        private sealed class Approximation : INumberSystem
        {
            private readonly double _value;

            public Approximation(double value)
            {
                _value = value;
            }

            /// <summary>
            /// The comparison is exact, so a tiny nonzero result left by rounding does not count as
            /// zero.
            /// </summary>
            public bool IsZero => _value == 0;

            public bool IsExact => false;

            public INumberSystem Simplify() => this;

            public double ToDouble() => _value;

            /// <summary>
            /// Invariant culture keeps '.' as the decimal point, which the renderer's number
            /// reading depends on.
            /// </summary>
            public string ToLaTeX() => _value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
