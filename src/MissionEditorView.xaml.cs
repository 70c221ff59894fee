/*
 * Code-behind for the mission editor window, a MahApps Metro window whose content comes from its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace MissionEditor
{
    /// <summary>
    /// MissionEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class MissionEditorView : MetroWindow
    {
        public MissionEditorView()
        {
            InitializeComponent();
        }
    }
}
