using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Windows.Media.Media3D;

namespace UnitCircleAnalyzer
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
    }

}
