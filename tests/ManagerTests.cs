/*
 * Drives the service manager's forms against a sample configuration and install tree. Service
 * reloads an entry from disk on every call, so each check sees what was saved rather than form
 * state. StartGlassfish rewrites the sample domain.xml to free ports before starting the helper
 * process, and that process must be running for the Glassfish tab to report applications. The last
 * test checks that rewriting the configuration twice produces Tomcat and Glassfish database
 * settings without duplicates.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BxServiceLib.Base;
using BxServiceLib.Configuration;
using GarlaVik.Forms;
using GarlaVik.Modules.BxServiceBroker;
using GarlaVik.Modules.Glassfish;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests
{
    public class ManagerTests
    {
        /// <summary>
        /// A new manager per call means the entry reflects the file as it is now.
        /// </summary>
        private static ServiceEntry Service(string id)
        {
            var cmgr = new BxServiceConfigurationManager();
            cmgr.Load();
            return cmgr.GetConfigurationForService(id);
        }

        private static string DomainXml(string root)
        {
            return Path.Combine(root, "glassfish3/glassfish/domains/domain1/config/domain.xml");
        }

        /// <summary>
        /// Points the sample domain at ports of its own and starts the stand-in on them.
        /// </summary>
        private static StandIn StartGlassfish(string root, out int adminPort, params string[] account)
        {
            var doc = new XmlDocument();
            doc.Load(DomainXml(root));
            // Both listeners get freshly chosen free ports in place of the sample's fixed ones;
            // the admin one is returned to the caller.
            adminPort = FreePort();
            doc.SelectSingleNode("//network-listener[@protocol='admin-listener']/@port").Value = adminPort.ToString();
            doc.SelectSingleNode("//network-listener[@protocol='http-listener-1']/@port").Value = FreePort().ToString();
            doc.Save(DomainXml(root));
            // The first argument is the domain1 folder, two directory levels above domain.xml; any
            // account strings follow it.
            return StartStandIn("GlassfishStandIn.exe", adminPort, new[] { Path.GetDirectoryName(Path.GetDirectoryName(DomainXml(root))) }.Concat(account).ToArray());
        }

        [Fact]
        public void MainWindowListsConfiguredServices()
        {
            NewConfiguration(true);
            using (var form = new ServiceManagerForm())
            {
                var names = Field<ListView>(form, "myServicesListView").Items.Cast<ListViewItem>().Select(i => i.Text);
                // Services appear in the order they are configured.
                Assert.Equal(new[] { "BXServiceBroker", "Glassfish", "Tomcat" }, names);
            }
        }

        [Fact]
        public void SavedParameterIsInFileAndShownAgain()
        {
            NewConfiguration(true);
            using (var form = new ServiceConfigurationForm(Service("Tomcat")))
            {
                form.SetPropertyValue("PORT", "8081");
                form.SaveProperties();
            }
            // Read back through a fresh load, so this proves the value reached the file.
            Assert.Equal("8081", Service("Tomcat").GetParameter("PORT"));
            using (var form = new ServiceConfigurationForm(Service("Tomcat")))
                Assert.Equal("8081", Field<CustomClass>(form, "myProperties")[0].Value);
        }

        [Fact]
        public void ResetKeepsOnlyRegisteredModulesAndRemoveAllOfStoppedBrokerClearsThem()
        {
            NewConfiguration(true);
            using (var form = new ServiceConfigurationForm(Service("BXServiceBroker")))
            {
                form.SetPropertyValue("MODULES", "ModA.dll,ModB.dll,ModC.dll");
                // With MODULES "ModA.dll,ModB.dll,ModC.dll", the reset keeps only names that are
                // both configured and in the given list. ModB is dropped and ModX is not added,
                // which gives "ModA.dll,ModC.dll" in the configured order.
                form.ResetProperties(new[] { "ModC.dll", "ModA.dll", "ModX.dll" });
                form.SaveProperties();
                Assert.Equal("ModA.dll,ModC.dll", Service("BXServiceBroker").GetParameter("MODULES"));

                var tab = form.Controls.Find("BxServiceBrokerConfigTab", true).OfType<BxServiceBrokerConfigTab>().Single();
                // Marking the tab as not running lets the remove-all handler act as it would on a
                // stopped broker.
                SetField(tab, "myIsRunning", false);
                Call(tab, "buttonRemoveAll_Click", null, null);
            }
            Assert.Equal("", Service("BXServiceBroker").GetParameter("MODULES"));
        }

        [Fact]
        public void GlassfishTabListsApplicationsAndPortsAreSavedToDomain()
        {
            NewConfiguration(true);
            string root = NewInstall();
            int adminPort;
            using (StartGlassfish(root, out adminPort))
            using (var form = new ServiceConfigurationForm(Service("Glassfish")))
            {
                // The form is never shown, so its load handler is invoked directly to build the
                // tabs.
                Call(form, "ServiceConfigurationForm_Load", null, null);
                var tab = form.Controls.Find("GlassfishConfigTab", true).Single();
                Assert.Equal("Glassfish is running.", Field<Label>(tab, "myGlassfishStatus").Text);
                Assert.Equal(new[] { "BxTCMM (2.3.1)", "BxTCPortal (1.4.0)" }, Field<ListBox>(tab, "myApplicationsListbox").Items.Cast<string>());

                var properties = Field<CustomClass>(form, "myProperties");
                // The Admin Port property is read from the domain.xml that StartGlassfish rewrote.
                Assert.Equal(adminPort, properties.Cast<CustomProperty>().Single(p => p.Name == "Admin Port").Value);
                form.SetPropertyValue("Web Port", 18090);
                form.SaveProperties();
            }
            // The new Web Port must land in domain.xml itself.
            Assert.Contains("port=\"18090\"", File.ReadAllText(DomainXml(root)));

            // This tab is built after the helper process was disposed, so the status must report
            // not running and the list must be disabled.
            var stopped = new GlassfishConfigTab(new GlassfishConfigurationModule(Service("Glassfish")), Service("Glassfish"));
            Field<GlassfishConfigurationModule>(stopped, "myGlassfishModule").Init();
            stopped.LoadData();
            Assert.StartsWith("Glassfish is NOT running", Field<Label>(stopped, "myGlassfishStatus").Text);
            Assert.False(Field<ListBox>(stopped, "myApplicationsListbox").Enabled);
        }

        [Fact]
        public void RefreshWritesTomcatAndGlassfishDatabaseSettingsOnce()
        {
            NewConfiguration(true);
            var cmgr = new BxServiceConfigurationManager();
            cmgr.Load();
            cmgr.DatabaseConfig.Databases[0].Port = 1501;
            // The apostrophe in the password checks that it is written and read back unchanged;
            // Databases[0] is the SBODEMOUS entry.
            cmgr.DatabaseConfig.Databases[0].SQLPassword = "sa'pw";
            // Every Glassfish parameter becomes its name plus "2", which matches the account
            // strings given to StartGlassfish.
            cmgr.GetConfigurationForService("Glassfish").Parameters.ForEach(p => p.Value = p.Name + "2");
            cmgr.Save();
            string root = NewInstall();
            int adminPort;
            using (StartGlassfish(root, out adminPort, "ADMINUSER2", "ADMINPASSWORD2"))
            {
                new ServiceManagerForm().RewriteConfiguration();
                // Running the rewrite twice; the exact name sets asserted below show the second
                // run adds nothing.
                new ServiceManagerForm().RewriteConfiguration();
            }

            string tomcat = Path.Combine(root, "b1i/B1iServer/tomcat/conf");
            var server = new XmlDocument();
            server.Load(Path.Combine(tomcat, "server.xml"));
            var contexts = server.SelectNodes("//Host/Context").Cast<XmlElement>().Select(c => c.GetAttribute("docBase")).OrderBy(n => n, System.StringComparer.Ordinal);
            // Each database gets a BxTCMM and a BxTCWeb context, plus the manager context; ordinal
            // sorting makes the order fixed.
            Assert.Equal(new[] { "BxTCMM-SBODEMODE", "BxTCMM-SBODEMOUS", "BxTCWeb-SBODEMODE", "BxTCWeb-SBODEMOUS", "manager" }, contexts);
            // SBODEMODE keeps port 1500, because only the SBODEMUS entry was changed to 1501.
            Assert.Equal("jdbc:sqlserver://localhost:1500;databaseName=SBODEMODE", ((XmlElement)server.SelectSingleNode("//Context[@docBase='BxTCWeb-SBODEMODE']/Resource")).GetAttribute("url"));
            Assert.Contains("jdbc:sqlserver://localhost:1501;databaseName=SBODEMOUS", File.ReadAllText(Path.Combine(tomcat, "context.xml")));

            var domain = new XmlDocument();
            domain.Load(DomainXml(root));
            var pool = domain.SelectSingleNode("//jdbc-connection-pool[@name='BxConnectionPool']");
            // The shared pool follows SBODEMOUS, with its new port and its password as saved.
            Assert.Equal("1501", pool.SelectSingleNode("property[@name='portNumber']/@value").Value);
            Assert.Equal("sa'pw", pool.SelectSingleNode("property[@name='password']/@value").Value);
            Assert.Equal("SBODEMOUS", pool.SelectSingleNode("property[@name='databaseName']/@value").Value);
            // Each database also gets its own pool and resource, named BxCP_ plus the database
            // name.
            Assert.Equal(new[] { "BxCP_SBODEMODE", "BxCP_SBODEMOUS", "BxConnectionPool", "DerbyPool" }, domain.SelectNodes("//jdbc-connection-pool/@name").Cast<XmlNode>().Select(n => n.Value).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal(new[] { "jdbc/BxCP_SBODEMODE", "jdbc/BxCP_SBODEMOUS", "jdbc/BxConnection" }, domain.SelectNodes("//jdbc-resource/@jndi-name").Cast<XmlNode>().Select(n => n.Value).OrderBy(n => n, System.StringComparer.Ordinal));
        }
    }
}
