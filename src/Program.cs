using System;
using System.Windows.Forms;

namespace FluxRevision
{
    static class Program
    {
        /// <summary>
        /// The original exe only starts its working copy (~FluxRevision.exe) and exits; the
        /// working copy runs the program and looks for updates.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (TelneLix.CreateWorkingCopy())
                return;
            TelneLix.LaunchUpdateThread(5);
            try
            {
                Application.Run(new MainForm());
            }
            catch (ObjectDisposedException)
            {
                // Mono: MainForm closes itself in OnLoad when the folder dialog is cancelled.
            }
            TelneLix.DeleteWorkingCopy();
        }
    }
}
