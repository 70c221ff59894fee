/*
 * Describes the mission editor to the host as a plug-in: a translated title, a logo from the
 * assembly's pack resource, a free Tag slot, and MissionEditorViewModel as its ViewMode type.
 */
using System;
using System.Windows.Media.Imaging;
using HostShare;
using HostShare.Service;

namespace MissionEditor
{
    /// <summary>
    ///     插件
    /// </summary>
    public class PlugIn : IPlugIn
    {
        /// <summary>
        ///     标题
        /// </summary>
        public string Title => Tr.Get("MissionEditor.Text");

        /// <summary>
        /// Each read creates a new BitmapImage from the pack URI.
        /// </summary>
        public BitmapImage Logo =>
            new BitmapImage(new Uri("pack://application:,,,/MissionEditor;Component/logo.ico", UriKind.RelativeOrAbsolute));

        public object Tag { get; set; }

        public Type ViewMode => typeof(MissionEditorViewModel);
    }
}
