// Stand-in for Windows' net.exe: only "net user", listing this machine's accounts from /etc/passwd.
using System;
using System.IO;

namespace NetStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || args[0].ToLowerInvariant() != "user")
            {
                Console.WriteLine("The syntax of this command is:\n\nNET USER");
                return 1;
            }
            Console.WriteLine("\nUser accounts for \\\\" + Environment.MachineName + "\n\n" + new string('-', 79));
            string row = "";
            int count = 0;
            foreach (string line in File.ReadAllLines("/etc/passwd"))
            {
                string[] f = line.Split(':');
                int uid = int.Parse(f[2]);
                // Only root and accounts with a uid of 1000 or more, other than 65534, are listed.
                if (f[0] != "root" && (uid < 1000 || uid == 65534)) continue;
                row += f[0].PadRight(25);
                if (++count % 3 == 0) { Console.WriteLine(row); row = ""; }
            }
            if (row != "") Console.WriteLine(row);
            Console.WriteLine("The command completed successfully.\n");
            return 0;
        }
    }
}
