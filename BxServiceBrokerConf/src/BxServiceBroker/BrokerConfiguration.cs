namespace BxServiceBroker
{
    using BxServiceLib.Configuration;

    /// <summary>
    /// The broker's settings and the definition of its entry in the configuration file.
    /// </summary>
    public class BrokerConfiguration
    {
        public const string SERVICE_ID = "BXServiceBroker";

        public static BrokerConfiguration Me = new BrokerConfiguration();

        public bool ExitIfAnyModuleLoadingFails = true;

        /// <summary>
        /// Registers the broker's entry with its parameters' defaults, so that loading the
        /// configuration adds whatever of it is missing.
        /// </summary>
        public static void RegisterConfigurationDefinition()
        {
            var definition = new ServiceEntry() { ID = SERVICE_ID, Name = SERVICE_ID, WindowsServiceName = SERVICE_ID, Type = "bxservicebroker" };
            definition.Parameters.Add(new ParameterEntry() { Name = "PORT", ValueType = ConfValueTypes.INT, Description = "Port of the admin web API", Value = "50231" });
            definition.Parameters.Add(new ParameterEntry() { Name = "EXITIFANYMODULELOADINGFAILS", ValueType = ConfValueTypes.BOOL, Description = "Exit if any module loading fails", Value = "true" });
            definition.Parameters.Add(new ParameterEntry() { Name = "CONFENTRYWMSINSTALLATIONLOCATION", ValueType = ConfValueTypes.STRING, Description = "WMS installation location", Value = "" });
            definition.Parameters.Add(new ParameterEntry() { Name = "MODULES", ValueType = ConfValueTypes.STRING, Description = "Installed modules", Value = "" });
            BxServiceConfigurationManager.RegisterDefinition(definition);
        }
    }
}
