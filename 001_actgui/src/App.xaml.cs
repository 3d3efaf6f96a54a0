using System.Windows;
using actgui.Kernel.Parameter;

namespace actgui
{
    /// <summary>
    /// The start: actgui.exe [-s] [--folderpath DIR] [--input FILE]... [--output FILE].
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            AppArguments.Parse(e.Args);
            base.OnStartup(e);
        }
    }
}
