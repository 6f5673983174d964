using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BxServiceLib.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// What the tests share: a configuration file, an install folder and a service store of their
    /// own, the stand-ins from stubs/bin, and access to the forms' private parts.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public Process Process;

        public void Dispose()
        {
            Process.Kill();
            Process.WaitForExit();
        }
    }

    public static class TestEnvironment
    {
        public static readonly string StubBin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
        public static readonly string Sample = Path.Combine(StubBin, "../sample");
        private static int myNextPort = 24000 + Process.GetCurrentProcess().Id % 20000;

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("PATH", StubBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bxtests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Points the programs at a fresh configuration file, the sample's when asked.
        /// </summary>
        public static string NewConfiguration(bool sample)
        {
            BxServiceConfigurationManager.ConfigurationFile = Path.Combine(NewFolder(), "BxServiceConfig.xml");
            if (sample) File.Copy(Path.Combine(Sample, "BxServiceConfig.xml"), BxServiceConfigurationManager.ConfigurationFile);
            return BxServiceConfigurationManager.ConfigurationFile;
        }

        /// <summary>
        /// A copy of the sample install, recorded in the registry where the programs look for it.
        /// </summary>
        public static string NewInstall()
        {
            string root = NewFolder();
            foreach (string file in Directory.GetFiles(Path.Combine(Sample, "install"), "*", SearchOption.AllDirectories))
            {
                string target = root + file.Substring(Path.Combine(Sample, "install").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            SetRegistryValue(@"SOFTWARE\BXTC", "Directory", root);
            SetRegistryValue(@"SOFTWARE\SAP\Business One Integration", "B1iServerInstallDir", Path.Combine(root, "b1i"));
            return root;
        }

        /// <summary>
        /// A service store of its own with the broker's service in it, running as LocalSystem.
        /// </summary>
        public static void NewBrokerService()
        {
            Environment.SetEnvironmentVariable("SC_STANDIN_STORE", Path.Combine(NewFolder(), "services.xml"));
            Tool("sc.exe", "create BXServiceBroker obj= LocalSystem start= auto");
            Tool("sc.exe", "start BXServiceBroker");
        }

        /// <summary>
        /// Written through to the registry's files at once, where keys opened by other paths read it.
        /// </summary>
        private static void SetRegistryValue(string key, string name, string value)
        {
            using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
            {
                k.SetValue(name, value);
                k.Flush();
            }
        }

        public static int FreePort()
        {
            return Interlocked.Increment(ref myNextPort);
        }

        /// <summary>
        /// Starts a stand-in server and waits until it answers on the port.
        /// </summary>
        public static StandIn StartStandIn(string exe, int port, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(StubBin, exe) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            info.UseShellExecute = false;
            Process p = Process.Start(info);
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return new StandIn() { Process = p }; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            p.Kill();
            throw new Exception(exe + " does not answer on " + port);
        }

        public static string Tool(string tool, string arguments)
        {
            var info = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>
        /// Runs the action and answers every message box it shows; returns their texts.
        /// </summary>
        public static List<string> AnswerMessageBoxes(DialogResult answer, Action action)
        {
            var texts = new List<string>();
            using (var timer = new System.Windows.Forms.Timer() { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add(Field<string>(f, "msgbox_text"));
                        f.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }
}
