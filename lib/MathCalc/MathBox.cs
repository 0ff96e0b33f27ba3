using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MathCalc
{
    /// <summary>
    /// 텍스트 조각(TextBox)과 분수를 한 줄에 담는 수식 입력 상자
    /// </summary>
    public class MathBox : Border
    {
        /// <summary>
        /// The pieces in order. The last one fills the rest of the width, so a click anywhere
        /// right of the text reaches a segment.
        /// </summary>
        private readonly DockPanel _row = new();

        public MathBox()
        {
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(2);
            Child = _row;
            Clear();
        }

        /// <summary>
        /// 조각을 캐럿 위치에서 둘로 나누고 그 사이에 분수를 넣은 뒤 분자에 포커스를 둔다.
        /// </summary>
        public void InsertControlAt(TextBox segment, FractionControl control)
        {
            int index = _row.Children.IndexOf(segment);
            int caret = segment.CaretIndex;
            TextBox rest = NewSegment(segment.Text[caret..]);
            segment.Text = segment.Text[..caret];
            _row.Children.Insert(index + 1, control);
            _row.Children.Insert(index + 2, rest);
            control.Numerator.FocusFirst();
        }

        /// <summary>
        /// 조각의 캐럿 위치에 글자를 넣는다.
        /// </summary>
        public void InsertTextAt(TextBox segment, string text)
        {
            int caret = segment.CaretIndex;
            segment.Text = segment.Text.Insert(caret, text);
            segment.Focus();
            segment.CaretIndex = caret + text.Length;
        }

        /// <summary>
        /// NumberExpressionParser가 읽는 식. 분수는 (분자)/(분모)로 쓴다.
        /// 분자나 분모가 비어 있으면 MathInputException.
        /// </summary>
        public string ToExpression()
        {
            var expression = new StringBuilder();
            foreach (UIElement child in _row.Children)
            {
                if (child is TextBox segment)
                {
                    expression.Append(segment.Text);
                }
                else if (child is FractionControl fraction)
                {
                    expression.Append('(').Append(PartExpression(fraction.Numerator, "분자"))
                        .Append(")/(").Append(PartExpression(fraction.Denominator, "분모")).Append(')');
                }
            }
            return expression.ToString();
        }

        /// <summary>
        /// 빈 조각 하나로 되돌린다.
        /// </summary>
        public void Clear()
        {
            _row.Children.Clear();
            _row.Children.Add(NewSegment(""));
        }

        /// <summary>
        /// 첫 조각에 포커스를 둔다.
        /// </summary>
        public void FocusFirst() => _row.Children[0].Focus();

        private static string PartExpression(MathBox part, string name)
        {
            string text = part.ToExpression();
            return string.IsNullOrWhiteSpace(text) ? throw new MathInputException($"분수의 {name}가 비어 있습니다.") : text;
        }

        private TextBox NewSegment(string text)
        {
            var segment = new TextBox
            {
                Text = text,
                Tag = this,
                MinWidth = 8,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center
            };
            // The a/b and π buttons act on this segment after they take the focus themselves.
            segment.GotKeyboardFocus += (_, _) => MathEditorState.FocusedSegment = segment;
            return segment;
        }
    }

    /// <summary>
    /// 분자 MathBox, 가로선, 분모 MathBox를 세로로 쌓은 분수
    /// </summary>
    public class FractionControl : StackPanel
    {
        public FractionControl()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Margin = new Thickness(2, 0, 2, 0);
            Children.Add(Numerator);
            Children.Add(new Border { Height = 1, Background = Brushes.Black, Margin = new Thickness(0, 2, 0, 2) });
            Children.Add(Denominator);
        }

        /// <summary>
        /// 분자
        /// </summary>
        public MathBox Numerator { get; } = new() { HorizontalAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// 분모
        /// </summary>
        public MathBox Denominator { get; } = new() { HorizontalAlignment = HorizontalAlignment.Center };
    }

    /// <summary>
    /// 수식 편집 공용 상태
    /// </summary>
    public static class MathEditorState
    {
        /// <summary>
        /// 마지막으로 키보드 포커스를 받은 조각. 버튼으로 포커스가 옮겨 가도 남는다.
        /// </summary>
        public static TextBox? FocusedSegment { get; set; }
    }

    /// <summary>
    /// 수식 입력이 완성되지 않았을 때의 예외
    /// </summary>
    public class MathInputException : Exception
    {
        public MathInputException(string message) : base(message)
        {
        }
    }
}
