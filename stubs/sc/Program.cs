// Stand-in for Windows' sc.exe: keeps the services in an XML file and prints sc's output formats.
using System;
using System.IO;
using System.Xml;

namespace ScStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Services live in this XML file, not in the service control manager; SC_STANDIN_STORE
            // chooses which file.
            string file = Environment.GetEnvironmentVariable("SC_STANDIN_STORE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.xml");
            var doc = new XmlDocument();
            if (File.Exists(file)) doc.Load(file); else doc.AppendChild(doc.CreateElement("services"));
            string cmd = args[0].ToLowerInvariant(), name = args[1];
            XmlElement s = null;
            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
                if (string.Equals(e.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase)) s = e;
            if (cmd == "create")
            {
                if (s != null) return Fail("CreateService", 1073, "The specified service already exists.");
                s = doc.CreateElement("service");
                s.SetAttribute("name", name);
                s.SetAttribute("obj", "LocalSystem");
                doc.DocumentElement.AppendChild(s);
            }
            if (s == null) return Fail("OpenService", 1060, "The specified service does not exist as an installed service.");
            name = s.GetAttribute("name");
            bool running = s.GetAttribute("state") == "4";
            switch (cmd)
            {
                case "qc":
                    string start = s.GetAttribute("start");
                    Console.WriteLine("[SC] QueryServiceConfig SUCCESS\n\nSERVICE_NAME: " + name);
                    // START_TYPE falls back to AUTO_START when none is stored, whereas sc create
                    // defaults to demand; BINARY_PATH_NAME is always the name plus .exe.
                    Lines(19, "TYPE", "10  WIN32_OWN_PROCESS",
                        "START_TYPE", start == "demand" ? "3   DEMAND_START" : start == "disabled" ? "4   DISABLED" : "2   AUTO_START",
                        "ERROR_CONTROL", "1   NORMAL", "BINARY_PATH_NAME", name + ".exe", "LOAD_ORDER_GROUP", "", "TAG", "0",
                        "DISPLAY_NAME", name, "DEPENDENCIES", "", "SERVICE_START_NAME", s.GetAttribute("obj"));
                    return 0;
                case "query":
                    return Query(name, running ? "4  RUNNING" : "1  STOPPED");
                case "qfailure":
                    string[] a = s.GetAttribute("actions").Split('/');
                    Console.WriteLine("[SC] QueryServiceConfig2 SUCCESS\n\nSERVICE_NAME: " + name);
                    Lines(29, "RESET_PERIOD (in seconds)", a.Length > 1 ? s.GetAttribute("reset") : "0", "REBOOT_MESSAGE", "", "COMMAND_LINE", "");
                    string pre = "        FAILURE_ACTIONS              : ";
                    for (int i = 0; i + 1 < a.Length; i += 2)
                    {
                        string word = a[i] == "restart" ? "RESTART" : a[i] == "run" ? "RUN PROCESS" : a[i] == "reboot" ? "REBOOT" : null;
                        if (word == null) continue;
                        Console.WriteLine(pre + word + " -- Delay = " + a[i + 1] + " milliseconds.");
                        pre = new string(' ', 39);
                    }
                    return 0;
                case "create":
                case "config":
                case "failure":
                    // obj, start, reset and actions are stored as given; the password is not kept.
                    for (int i = 2; i + 1 < args.Length; i += 2) s.SetAttribute(args[i].TrimEnd('=').ToLowerInvariant(), args[i + 1]);
                    s.RemoveAttribute("password");
                    doc.Save(file);
                    Console.WriteLine("[SC] " + (cmd == "create" ? "CreateService" : cmd == "config" ? "ChangeServiceConfig" : "ChangeServiceConfig2") + " SUCCESS");
                    return 0;
                case "stop":
                case "start":
                    if (cmd == "stop" && !running) return Fail("ControlService", 1062, "The service has not been started.");
                    if (cmd == "start" && running) return Fail("StartService", 1056, "An instance of the service is already running.");
                    // The state changes at once and no process is run, so the next query already
                    // shows RUNNING or STOPPED rather than a pending state.
                    s.SetAttribute("state", cmd == "stop" ? "1" : "4");
                    doc.Save(file);
                    return Query(name, cmd == "stop" ? "3  STOP_PENDING" : "2  START_PENDING");
            }
            return 1;
        }

        static void Lines(int width, params string[] p)
        {
            for (int i = 0; i < p.Length; i += 2) Console.WriteLine("        " + p[i].PadRight(width) + ": " + p[i + 1]);
        }

        static int Query(string name, string state)
        {
            Console.WriteLine("\nSERVICE_NAME: " + name);
            Lines(19, "TYPE", "10  WIN32_OWN_PROCESS", "STATE", state, "WIN32_EXIT_CODE", "0  (0x0)",
                "SERVICE_EXIT_CODE", "0  (0x0)", "CHECKPOINT", "0x0", "WAIT_HINT", "0x0");
            return 0;
        }

        static int Fail(string op, int code, string message)
        {
            Console.WriteLine("[SC] " + op + " FAILED " + code + ":\n\n" + message);
            return code;
        }
    }
}
