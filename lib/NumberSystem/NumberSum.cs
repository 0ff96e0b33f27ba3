using System.Text;

namespace NumberSystem
{
    /// <summary>
    /// 항들의 합
    /// </summary>
    public sealed class NumberSum : INumberSystem
    {
        public NumberSum(params INumberSystem[] terms)
        {
            Terms = terms;
        }

        /// <summary>
        /// 더하는 항들(표기 순서대로)
        /// </summary>
        public IReadOnlyList<INumberSystem> Terms { get; }

        public bool IsZero => ToDouble() == 0;

        public bool IsExact => Terms.All(t => t.IsExact);

        public INumberSystem Simplify() => this;

        public double ToDouble() => Terms.Sum(t => t.ToDouble());

        public string ToLaTeX()
        {
            // A term that writes its own minus sign needs no plus. For example, 2 and -√3 give
            // 2-\sqrt{3}.
            var latex = new StringBuilder();
            foreach (INumberSystem term in Terms)
            {
                string part = term.ToLaTeX();
                if (latex.Length > 0 && !part.StartsWith('-'))
                    latex.Append('+');
                latex.Append(part);
            }
            return latex.ToString();
        }
    }
}
