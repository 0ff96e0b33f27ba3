/*
 * Sets the starting state: radian input mode, three function buttons with Sin selected, the
 * special-angle buttons, and an exact angle of zero.
 */
using System.Numerics;
using System.Windows;

using Trigonometry;
using NumberSystem;

namespace UnitCircleAnalyzer
{
    public partial class TrigGraphViewModel :  CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public TrigGraphViewModel()
        {
            IsDegreeAngleInput = false;

            FunctionButtons.Add(new FunctionButtonVm { Kind = TrigFunctionKind.Sin, Label = "Sin x", IsSelected = true });
            FunctionButtons.Add(new FunctionButtonVm { Kind = TrigFunctionKind.Cos, Label = "Cos x" });
            FunctionButtons.Add(new FunctionButtonVm { Kind = TrigFunctionKind.Tan, Label = "Tan x" });

            // Buttons must be built before ApplyExactAngle runs, because its selection pass only
            // marks buttons already in the list.
            RebuildSpecialAngleButtons();
            ApplyExactAngle(Rational.Zero);
        }
    }
}
