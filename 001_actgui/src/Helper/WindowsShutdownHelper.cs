/*
 * Restarts, shuts down or logs off Windows by running the shutdown command through a hidden cmd
 * window, without waiting for it.
 */
using System.Diagnostics;

namespace actgui.Helper
{
    public static class WindowsShutdownHelper
    {
        public static void Restart()
        {
            // -f forces open applications to close, and -t 5 gives a five-second delay; LogOff
            // uses -l with no delay.
            StartShutdown("-f -r -t 5");
        }

        public static void LogOff()
        {
            StartShutdown("-l");
        }

        public static void Shut()
        { 
            StartShutdown("-f -s -t 5");
        }

        private static void StartShutdown(string param)
        {
            var proc = new ProcessStartInfo();
            proc.FileName = "cmd";
            proc.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Arguments = "/C shutdown " + param;
            Process.Start(proc);
        }
    }
}
