// Stand-in for MahApps.Metro (not served by the NuGet registry here): the window class only.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
