/*
 * Represents π as an exact value that is never zero, with Math.PI as its double and \pi as its
 * LaTeX.
 */
namespace NumberSystem
{
    /// <summary>
    /// 원주율 π
    /// </summary>
    public sealed class Pi : INumberSystem
    {
        public bool IsZero => false;

        public bool IsExact => true;

        public INumberSystem Simplify() => this;

        public double ToDouble() => Math.PI;

        public string ToLaTeX() => @"\pi";
    }
}
