using CommunityToolkit.Mvvm.Input;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;

using Trigonometry;

namespace UnitCircleAnalyzer
{
    public partial class TrigGraphViewModel
    {
    }
}
