/*
 * Checks how the broker's configuration is loaded and saved. On load, a registered definition
 * fills in a missing or partial service entry. The wizard form's SaveSettings writes the database
 * entry, the global database settings, the encrypted admin password, the WMS location and the exit
 * flag. Repeated saves leave the file byte-for-byte unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BxServiceBroker;
using BxServiceBrokerConf;
using BxServiceLib.Configuration;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void LoadMergesRegisteredDefinitionIntoMissingOrPartialEntries()
        {
            NewConfiguration(false);
            // Registering before Load is what lets the load supply the broker's type and default
            // parameters.
            BrokerConfiguration.RegisterConfigurationDefinition();
            var cmgr = new BxServiceConfigurationManager();
            cmgr.Load();
            ServiceEntry broker = cmgr.GetConfigurationForService("BXServiceBroker");
            Assert.Equal("bxservicebroker", broker.Type);
            Assert.Equal(50231, broker.GetParameterInt("PORT", 0));
            Assert.True(broker.GetParameterBool("EXITIFANYMODULELOADINGFAILS", false));

            // Keeping only PORT leaves a partial entry, so the reload must keep the saved 50300
            // while restoring MODULES as empty.
            broker.Parameters.RemoveAll(p => p.Name != "PORT");
            broker.Parameters[0].Value = "50300";
            cmgr.Save();
            cmgr.Load();
            broker = cmgr.GetConfigurationForService("BXServiceBroker");
            Assert.Equal("50300", broker.GetParameter("PORT"));
            Assert.Equal("", broker.GetParameter("MODULES"));
            // Merging fills the existing entry rather than adding a second service.
            Assert.Single(cmgr.ServiceConfig.Services);
            Assert.Throws<Exception>(() => cmgr.GetConfigurationForService("NoSuchService"));
        }

        [Fact]
        public void SaveSettingsWritesDatabaseGlobalsPasswordLocationAndExitFlagOnce()
        {
            string file = NewConfiguration(false);
            NewBrokerService();
            var cmgr = new BxServiceConfigurationManager();
            // An entry with the same name already exists with Server "old"; the later Single()
            // shows saving updates it instead of adding another.
            cmgr.DatabaseConfig.Databases.Add(new DatabaseEntry() { DatabaseName = "SBODEMOUS", Server = "old" });
            cmgr.Save();

            using (var form = new SBConfigForm())
            {
                // The private fields are set directly, so SaveSettings runs without walking the
                // wizard pages.
                SetField(form, "myDatabaseEntry", new DatabaseEntry() { DatabaseName = "SBODEMOUS", Server = "sql01", Port = 1500, SQLVersion = "MSSQL 2019", SQLUser = "sa", SQLPassword = "sapw", SAPUsername = "manager", Language = "ln_German" });
                SetField(form, "myWebPassword", "pw");
                SetField(form, "myWMSLocation", "/opt/wms/tool.dll");
                Field<CheckBox>(form, "chkExitOnModuleStartError").Checked = false;
                form.SaveSettings();
                // Saving again must produce identical text, so nothing is appended or duplicated
                // on a second call.
                string first = File.ReadAllText(file);
                form.SaveSettings();
                Assert.Equal(first, File.ReadAllText(file));
                // A null WMS location must leave the previously written location untouched.
                SetField(form, "myWMSLocation", null);
                form.SaveSettings();
                Assert.Equal(first, File.ReadAllText(file));
            }

            cmgr.Load();
            DatabaseEntry db = cmgr.DatabaseConfig.Databases.Single();
            Assert.Equal("sql01", db.Server);
            // Saving also marks the database entry active and attaches it to the broker service.
            Assert.True(db.Active);
            ServiceEntry broker = cmgr.GetConfigurationForService("BXServiceBroker");
            Assert.Equal(new[] { "SBODEMOUS" }, broker.Databases);
            GlobalDBConfigEntry global = cmgr.ServiceConfig.GlobalDBConfig;
            Assert.Equal(new object[] { "sql01", 1500, "MSSQL 2019", "sa", "sapw", "ln_German" }, new object[] { global.Server, global.Port, global.SQLVersion, global.SQLUser, global.SQLPassword, global.Language });
            ParameterEntry pwd = cmgr.ServiceConfig.GlobalParameters.Single(p => p.Name == "ADMINPWD");
            Assert.Equal(ConfValueTypes.PASSWORD, pwd.ValueType);
            // The password is stored with the *ENC* prefix, and the text after the prefix is not
            // the plain "pw".
            Assert.StartsWith("*ENC*", pwd.Value);
            Assert.NotEqual("*ENC*pw", pwd.Value);
            Assert.Equal("/opt/wms/tool.dll", broker.GetParameter("CONFENTRYWMSINSTALLATIONLOCATION"));
            Assert.Equal("false", broker.GetParameter("EXITIFANYMODULELOADINGFAILS"));
        }
    }
}
