using System;
using System.Windows.Forms;

namespace BxServiceBrokerConf
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SBConfigForm());
        }

        /// <summary>
        /// Ends the process at once with the given exit code.
        /// </summary>
        public static void ExitApplication(int code)
        {
            Environment.Exit(code);
        }
    }
}
