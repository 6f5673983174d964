namespace BxServiceLib.Configuration
{
    /// <summary>
    /// A company database with its server connection and SAP login.
    /// </summary>
    public class DatabaseEntry
    {
        public string DatabaseName;
        public string Server;
        public int Port;
        public string SQLVersion;
        public string SQLUser;
        public string SQLPassword;
        public string SAPUsername;
        public string SAPPassword;
        public string Language;
        public bool Active;
    }

    /// <summary>
    /// The database server settings shared by all services.
    /// </summary>
    public class GlobalDBConfigEntry
    {
        public string Server;
        public int Port;
        public string SQLVersion;
        public string SQLUser;
        public string SQLPassword;
        public string Language;
    }
}
