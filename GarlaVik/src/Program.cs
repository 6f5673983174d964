namespace GarlaVik
{
    using GarlaVik.Forms;
    using GarlaVik.Modules;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Security.Principal;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Entry point for the service manager application.
        /// </summary>
        /// <remarks>This method ensures the application is running with administrator privileges before
        /// proceeding. If it is not, the application relaunches itself with the same arguments and exits.
        /// The "refresh" argument rewrites the configuration without showing the main window.</remarks>
        /// <param name="args">Command-line arguments. Supported commands include "refresh" to update configuration. Any other
        /// arguments open the main window.</param>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs before any argument is read, so the "refresh" path also needs administrator
            // rights; a non-admin process stops here once the relaunch has been started.
            if (!CheckAdministratorAndElevate(args)) { return; }

            if (args.Length > 0 && args[0] == "refresh")
            {
                // The form is built but never shown or run, so the configuration is rewritten with
                // no window and no message loop.
                var mgrInstance = new ServiceManagerForm();
                mgrInstance.RewriteConfiguration();
            }
            else
            {
                // Visual styles must be enabled before the first window is created, which is why
                // these calls come before Application.Run.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ServiceManagerForm());
            }
        }

        /// <summary>
        /// Determines whether the current process is running with administrator privileges.
        /// </summary>
        /// <remarks>This method can be used to verify if the application has elevated permissions,
        /// which may be required for certain operations. This check is based on the identity of the user
        /// running the process.</remarks>
        /// <returns>true if the current user has administrator privileges; otherwise, false.</returns>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // This reflects the current token, so an administrator account running without
            // elevation gets false here.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Checks whether the current user has administrator privileges. If the user lacks these privileges,
        /// relaunches the application and shows a warning.
        /// </summary>
        /// <remarks>
        /// When the application is relaunched, the current process is expected to exit.
        /// </remarks>
        /// <param name="args">The command-line arguments to pass when relaunching the application.</param>
        /// <returns>true if the user has administrator privileges; otherwise, false, after the application has been relaunched.
        /// </returns>
        static bool CheckAdministratorAndElevate(string[] args)
        {
            if (!IsAdministrator())
            {
                // Relaunch as admin
                RunElevated(args);
                // Shown after the relaunch has started, so the new process may already be running
                // while this message waits for the user.
                MessageBox.Show("WARNING: You must run this application as Administrator for all functionality to work!", "");
                return false;
            }
            return true;
        }

        private static void RunElevated(string[] args)
        {
            ProcessStartInfo procInfo = new ProcessStartInfo();
            procInfo.FileName = Application.ExecutablePath;
            // Arguments are joined with single spaces and not quoted, so one containing spaces
            // reaches the new process as several arguments.
            procInfo.Arguments = string.Join(" ", args);
            procInfo.Verb = "runas";
            // A verb only takes effect through the shell, so UseShellExecute must stay true.
            procInfo.UseShellExecute = true;
            Process proc = new Process();
            proc.StartInfo = procInfo;
            // The call does not wait for the new process to exit; control goes straight back to
            // show the warning, also when the user cancels the elevation prompt.
            try
            {
                proc.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }

        /// <summary>
        /// Runs a test operation to verify core functionality.
        /// </summary>
        /// <remarks>This method is intended for internal testing and diagnostics. Any exception is
        /// written to the debug output and the console.</remarks>
        static void Test()
        {
            try
            {
                // Diagnostic helper that lists Windows users and writes any exception to both
                // outputs.
                WindowsServiceUtil.ListWindowsUsers(true);
            }
            catch (Exception exc)
            {
                Debug.WriteLine(exc.ToString());
                Console.WriteLine(exc.ToString());
            }
        }
    }
}
