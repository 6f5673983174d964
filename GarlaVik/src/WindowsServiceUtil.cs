namespace GarlaVik
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// Reads and changes Windows services through the system tools sc.exe and net.exe. A call that
    /// the tool refuses throws with the tool's own message.
    /// </summary>
    public static class WindowsServiceUtil
    {
        /// <summary>
        /// Lists this machine's user accounts. With localPrefix each name is written ".\name", the
        /// form that a service's run-as account takes.
        /// </summary>
        public static List<string> ListWindowsUsers(bool localPrefix)
        {
            string output = RunTool("net.exe", "user");
            var users = new List<string>();
            bool inList = false;
            foreach (string line in output.Split('\n'))
            {
                if (line.StartsWith("---")) { inList = true; continue; }
                if (!inList || line.StartsWith("The command completed")) continue;
                foreach (string name in line.Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                    users.Add(localPrefix ? ".\\" + name : name);
            }
            return users;
        }

        /// <summary>
        /// Gives the run-as account and the start mode, as "Auto", "Manual", "Disabled" or as the
        /// tool names it.
        /// </summary>
        public static void GetServicesData(string serviceName, out string user, out string startMode)
        {
            string output = RunTool("sc.exe", "qc \"" + serviceName + "\"");
            user = ReadValue(output, "SERVICE_START_NAME");
            string startType = ReadValue(output, "START_TYPE");
            startType = startType == null ? null : Regex.Replace(startType, @"^\d+\s+", "");
            switch (startType)
            {
                case "AUTO_START": startMode = "Auto"; break;
                case "DEMAND_START": startMode = "Manual"; break;
                case "DISABLED": startMode = "Disabled"; break;
                default: startMode = startType; break;
            }
        }

        /// <summary>
        /// Null when the tool reports no state.
        /// </summary>
        public static ServiceControllerStatus? GetServiceState(string serviceName)
        {
            string state = ReadValue(RunTool("sc.exe", "query \"" + serviceName + "\""), "STATE");
            Match m = Regex.Match(state ?? "", @"^\d+");
            if (!m.Success) return null;
            return (ServiceControllerStatus)int.Parse(m.Value);
        }

        public static void ChangeServiceUser(string serviceName, string user, string password)
        {
            RunTool("sc.exe", "config \"" + serviceName + "\" obj= \"" + user + "\" password= \"" + password + "\"");
        }

        public static void ChangeServiceStartMode(string serviceName, string startMode)
        {
            string start = startMode == "Auto" ? "auto" : startMode == "Manual" ? "demand" : startMode.ToLower();
            RunTool("sc.exe", "config \"" + serviceName + "\" start= " + start);
        }

        /// <summary>
        /// True when the service restarts itself after a failure.
        /// </summary>
        public static bool CheckServiceFailureActions(string serviceName)
        {
            return RunTool("sc.exe", "qfailure \"" + serviceName + "\"").Contains("RESTART");
        }

        /// <summary>
        /// Restarts the service after each failure, the given number of seconds later; the failure
        /// count is reset after a day.
        /// </summary>
        public static void ChangeFailureRestart(string serviceName, int seconds)
        {
            string restart = "restart/" + (seconds * 1000);
            RunTool("sc.exe", "failure \"" + serviceName + "\" reset= 86400 actions= " + restart + "/" + restart + "/" + restart);
        }

        /// <summary>
        /// Stops the service when it runs, then starts it. With waitForStatus each step waits until
        /// the service reports the state it leads to.
        /// </summary>
        public static void RestartService(string serviceName, bool waitForStatus)
        {
            if (GetServiceState(serviceName) != ServiceControllerStatus.Stopped)
            {
                RunTool("sc.exe", "stop \"" + serviceName + "\"");
                if (waitForStatus) WaitForState(serviceName, ServiceControllerStatus.Stopped);
            }
            RunTool("sc.exe", "start \"" + serviceName + "\"");
            if (waitForStatus) WaitForState(serviceName, ServiceControllerStatus.Running);
        }

        private static void WaitForState(string serviceName, ServiceControllerStatus state)
        {
            for (int i = 0; GetServiceState(serviceName) != state; i++)
            {
                if (i == 60) throw new Exception("Service " + serviceName + " did not reach state " + state);
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// The value after "NAME :" in the tool's output, or null.
        /// </summary>
        private static string ReadValue(string output, string name)
        {
            Match m = Regex.Match(output, "^\\s*" + name + "\\s*:[ \\t]*(.*?)\\s*$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value : null;
        }

        private static string RunTool(string tool, string arguments)
        {
            var info = new ProcessStartInfo(tool, arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception((output + error.Result).Trim());
                return output;
            }
        }
    }
}
