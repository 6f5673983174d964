// Stand-in for Windows' reg.exe: only "reg add" and "reg query" of REG_SZ values under HKLM (Mono's emulated registry).
using System;
using Microsoft.Win32;

namespace RegStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The key's root is dropped and HKLM is always used; /t is ignored, so every value is
            // stored and shown as REG_SZ.
            string key = args[1].Substring(args[1].IndexOf('\\') + 1), name = args[Array.IndexOf(args, "/v") + 1];
            if (args[0].ToLowerInvariant() == "add")
            {
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                    k.SetValue(name, args[Array.IndexOf(args, "/d") + 1]);
                Console.WriteLine("The operation completed successfully.");
                return 0;
            }
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
            {
                object v = k == null ? null : k.GetValue(name);
                if (v == null)
                {
                    Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
                    return 1;
                }
                Console.WriteLine("\nHKEY_LOCAL_MACHINE\\" + key + "\n    " + name + "    REG_SZ    " + v + "\n");
                return 0;
            }
        }
    }
}
