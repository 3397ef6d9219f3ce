/*
 * Keeps only one running copy of an application by creating a named mutex and running the given
 * action only in the process that created it. In SingleInstanceApplication.Start, a later copy
 * looks for another process started from the same executable path and brings its main window
 * forward, or shows a message box if it cannot. SingleInstanceApplicationEx.Start instead hands
 * back the owned mutex as an IDisposable, which the caller must keep until the application ends,
 * and throws ApplicationAlreadyRunningException if the mutex already exists. StartConsole and
 * StartWindow wrap that call and report the exception on the console.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Torvavel.Utils
{
    public static class SingleInstanceApplication
    {
        public static void Start(Guid applicationId, Action appAction)
        {
            bool firstInstance;
            string processFileName = Process.GetCurrentProcess().MainModule.FileName;
            int currentProcessId = Process.GetCurrentProcess().Id;
          
            // firstInstance is true only when this process created the named mutex; the using
            // block keeps the mutex alive for the whole of appAction.
            using (var mutex = new Mutex(true, applicationId.ToString(), out firstInstance))
            {
                if (firstInstance)
                {
                    appAction();
                }
                else
                {
                    try
                    {
                        // Reading MainModule of a process the caller may not inspect throws, and
                        // the catch below turns that into the message box.
                        var p = Process.GetProcesses().FirstOrDefault(p1 => p1.Id != currentProcessId && p1.MainModule.FileName == processFileName);
                        // MainWindowHandle is zero if the other process has no main window yet.
                        if (null != p) { SetForegroundWindow(p.MainWindowHandle); } else { ShowMessage(); }
                    }
                    catch (Exception)
                    {
                        ShowMessage();
                    }
                }
            }
        }

        private static void ShowMessage() { MessageBox.Show(@"Only one instance of this application is allowed.", Process.GetCurrentProcess().ProcessName); }

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);
    }

    public class SingleInstanceApplicationEx
    {
        public static IDisposable Start(string applicationId)
        {
            bool firstInstance;
            // The caller owns the returned mutex and holds the name until it disposes it.
            var mutex = new Mutex(true, applicationId, out firstInstance);
            if (!firstInstance)
            {
                mutex.Dispose();
                throw new ApplicationAlreadyRunningException(applicationId);
            }

            return mutex;
        }

        public static void StartConsole(string applicationId, Action app)
        {
            try
            {
                using (Start(applicationId))
                {
                    app();
                }
            }
            catch (ApplicationAlreadyRunningException)
            {
                // Only the already-running case is caught; exceptions thrown by app propagate to
                // the caller.
                Console.WriteLine("{0} is already running.", applicationId);
            }
        }


        public static void StartWindow(string applicationId, Action app)
        {
            try
            {
                using (Start(applicationId))
                {
                    app();
                }
            }
            catch (ApplicationAlreadyRunningException)
            {
                // Behaves the same as StartConsole and also reports through the console.
                Console.WriteLine("{0} is already running.", applicationId);
            }
        }

        public static void ShowOtherWindow(string applicationId)
        {
            string processFileName = Process.GetCurrentProcess().MainModule.FileName;
            var currentProcess = Process.GetCurrentProcess();
            // Same path match as in SingleInstanceApplication, but with no try/catch, so an access
            // failure propagates to the caller.
            var p = Process.GetProcesses().FirstOrDefault(p1 => p1.MainModule.FileName == processFileName && p1.Id != currentProcess.Id);
            if (null != p) { SetForegroundWindow(p.MainWindowHandle); }
        }

        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);
    }

    public class ApplicationAlreadyRunningException : ApplicationException
    {
        public ApplicationAlreadyRunningException(string applicationId) : base(string.Format("Application {0} is already running.", applicationId)) { }
    }
}
