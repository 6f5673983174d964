/*
 * Exercises the broker configuration module against a helper process started on a free admin port.
 * The test installs two module packages and checks three things: the module's listing, the MODULES
 * parameter in the configuration file, and that removal updates both. It also checks that a file
 * which is not a package is refused with a plain Exception. ModulesInFile reads the parameter
 * through a freshly loaded manager, so it sees what was written to disk.
 */
using System;
using System.IO;
using System.Linq;
using BxServiceLib.Configuration;
using GarlaVik.Modules.BxServiceBroker;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests
{
    public class BrokerModuleTests
    {
        [Fact]
        public void InstallListRemoveAndApiErrorThroughAdminApi()
        {
            // The returned configuration path is reused at the end as an input that is not a
            // module package.
            string config = NewConfiguration(true);
            int port = FreePort();
            // Disposing the returned object at the end of the using block ends the process, so the
            // admin port is held only for this test.
            using (StartStandIn("BrokerAdminStandIn.exe", port, port.ToString(), NewFolder(), config))
            {
                var module = new BxServiceBrokerConfigurationModule() { AdminPort = port };
                module.InstallModulePackage(Path.Combine(Sample, "packages/ModA.bxp"));
                module.InstallModulePackage(Path.Combine(Sample, "packages/ModB.bxp"));
                var apps = module.ListApplicationsWithVersions();
                // The broker itself is always listed first, followed by the modules in install
                // order, which is why the later checks Skip(1).
                Assert.Equal(new[] { BxServiceBrokerConfigTab.BROKER_MODULE_NAME, "ModA.dll", "ModB.dll" }, apps.Select(a => a.Key));
                Assert.Equal(new[] { "ModA 1.0.0", "ModB 2.1.0" }, apps.Skip(1).Select(a => a.Value.AppName + " " + a.Value.Version));
                Assert.Equal("ModA.dll,ModB.dll", ModulesInFile());

                module.RemoveModulePackage("ModA");
                Assert.Equal(new[] { "ModB" }, module.ListApplicationsWithVersions().Skip(1).Select(a => a.Value.AppName));
                Assert.Equal("ModB.dll", ModulesInFile());

                // The message carries only the file name, not the full path that was passed in.
                var ex = Assert.Throws<Exception>(() => module.InstallModulePackage(config));
                Assert.Equal("Not a module package: BxServiceConfig.xml", ex.Message);
            }
        }

        /// <summary>
        /// A new manager loaded from disk avoids any in-memory state the module might hold.
        /// </summary>
        private static string ModulesInFile()
        {
            var cmgr = new BxServiceConfigurationManager();
            cmgr.Load();
            return cmgr.GetConfigurationForService("BXServiceBroker").GetParameter("MODULES");
        }
    }
}
