/*
 * Keeps the services and databases configuration in one XML file and reconciles it with service
 * definitions registered in code. Definitions live in a static list shared by every instance, so
 * they must be registered before Load for their defaults to be merged. Load replaces both
 * sections, then adds missing services and parameters. Save serializes the whole manager back, so
 * only its public fields reach the file.
 */
namespace BxServiceLib.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes the one configuration file of all services. Service definitions registered
    /// in code are merged in on Load: a missing service is added and missing parameters get their
    /// defaults.
    /// </summary>
    public class BxServiceConfigurationManager
    {
        /// <summary>
        /// Public, static and not readonly, so any code can repoint it before a Load or Save.
        /// </summary>
        public static string ConfigurationFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BXTC", "BxServiceConfig.xml");
        private static List<ServiceEntry> myDefinitions = new List<ServiceEntry>();

        public ServiceConfiguration ServiceConfig = new ServiceConfiguration();
        public DatabaseConfiguration DatabaseConfig = new DatabaseConfiguration();

        public static void RegisterDefinition(ServiceEntry definition)
        {
            // Registering an ID again replaces the earlier definition, so the list holds at most
            // one definition per ID.
            myDefinitions.RemoveAll(d => d.ID == definition.ID);
            myDefinitions.Add(definition);
        }

        /// <summary>
        /// A missing file loads as an empty configuration.
        /// </summary>
        public void Load()
        {
            // Reset first so that a missing file, or one lacking a section, does not keep values
            // from an earlier Load.
            ServiceConfig = new ServiceConfiguration();
            DatabaseConfig = new DatabaseConfiguration();
            if (File.Exists(ConfigurationFile))
            {
                using (FileStream stream = File.OpenRead(ConfigurationFile))
                {
                    var loaded = (BxServiceConfigurationManager)new XmlSerializer(typeof(BxServiceConfigurationManager)).Deserialize(stream);
                    ServiceConfig = loaded.ServiceConfig ?? ServiceConfig;
                    DatabaseConfig = loaded.DatabaseConfig ?? DatabaseConfig;
                }
            }

            foreach (ServiceEntry definition in myDefinitions)
            {
                ServiceEntry entry = ServiceConfig.Services.FirstOrDefault(s => s.ID == definition.ID);
                if (entry == null)
                {
                    // A new entry copies only the identity fields; the loop below fills its
                    // parameters from the definition.
                    entry = new ServiceEntry() { ID = definition.ID, Name = definition.Name, Type = definition.Type, WindowsServiceName = definition.WindowsServiceName };
                    ServiceConfig.Services.Add(entry);
                }
                foreach (ParameterEntry p in definition.Parameters)
                {
                    // Existing parameters are matched by name and never overwritten, so edited
                    // values survive; only absent names get the definition's default value.
                    if (!entry.Parameters.Any(x => x.Name == p.Name))
                        entry.Parameters.Add(new ParameterEntry() { Name = p.Name, ValueType = p.ValueType, Description = p.Description, Value = p.Value });
                }
            }
        }

        public void Save()
        {
            // CreateDirectory does nothing when the folder exists; File.Create then truncates any
            // old file.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigurationFile));
            using (FileStream stream = File.Create(ConfigurationFile))
            {
                new XmlSerializer(typeof(BxServiceConfigurationManager)).Serialize(stream, this);
            }
        }

        /// <summary>
        /// Throws for an ID that is not in the configuration, since the callers use the entry at once.
        /// </summary>
        public ServiceEntry GetConfigurationForService(string id)
        {
            ServiceEntry entry = ServiceConfig.Services.FirstOrDefault(s => s.ID == id);
            if (entry == null) throw new Exception("No configuration for service " + id);
            return entry;
        }
    }

    public class ServiceConfiguration
    {
        public GlobalDBConfigEntry GlobalDBConfig = new GlobalDBConfigEntry();
        public List<ParameterEntry> GlobalParameters = new List<ParameterEntry>();
        public List<ServiceEntry> Services = new List<ServiceEntry>();
    }

    public class DatabaseConfiguration
    {
        public List<DatabaseEntry> Databases = new List<DatabaseEntry>();
    }
}
