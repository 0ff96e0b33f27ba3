using System.Windows.Controls;

namespace NumberSystem
{
    /// <summary>
    /// INumberSystem 값을 Canvas로 그리는 확장
    /// </summary>
    public static class NumberCanvasExtensions
    {
        /// <summary>
        /// 값의 LaTeX를 LaTexRenderer로 그린다.
        /// </summary>
        public static Canvas ToCanvas(this INumberSystem value, double fontSize, int decimalPlaces = 4) =>
            LaTexRenderer.Render(value.ToLaTeX(), fontSize, decimalPlaces: decimalPlaces);
    }
}
