// The start: does the host program's part, which can't be had here, and no more. It lists the
// plug-in in a small window whose one button shows the plug-in's screen.
using System;
using System.Windows;
using System.Windows.Controls;
using HostShare.Service;
using MissionEditor;
using Stylet;
using StyletIoC;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var container = new Container();
            container.Add<IWindowManager>(new WindowManager());
            IPlugIn plugIn = new PlugIn();
            plugIn.Tag = container.Get(plugIn.ViewMode);
            var open = new Button { Content = plugIn.Title, Margin = new Thickness(20) };
            open.Click += (sender, e) => container.Get<IWindowManager>().ShowWindow(plugIn.Tag);
            app.Run(new Window { Title = plugIn.Title, Icon = plugIn.Logo, Content = open, SizeToContent = SizeToContent.WidthAndHeight });
        }
    }
}
