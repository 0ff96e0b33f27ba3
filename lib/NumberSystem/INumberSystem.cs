namespace NumberSystem
{
    /// <summary>
    /// 정확한 수 또는 근사값의 공통 인터페이스
    /// </summary>
    public interface INumberSystem
    {
        /// <summary>
        /// 가장 단순한 형태로 정리한 값
        /// </summary>
        INumberSystem Simplify();

        /// <summary>
        /// double 근사값
        /// </summary>
        double ToDouble();

        /// <summary>
        /// 0 여부
        /// </summary>
        bool IsZero { get; }

        /// <summary>
        /// 정확한 값 여부(근사값이면 false)
        /// </summary>
        bool IsExact { get; }

        /// <summary>
        /// LaTeX 표기
        /// </summary>
        string ToLaTeX();
    }
}
